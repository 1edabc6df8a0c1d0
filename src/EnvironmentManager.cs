/*
 * Gives global access, through a static instance set in Awake, to three town-building UI objects
 * and to the terrain and underground objects. Each building is created from its prefab under this
 * object the first time its property is read.
 */
using UnityEngine;

public class EnvironmentManager : MonoBehaviour {
    
    public static EnvironmentManager instance;

    [SerializeField]
    CraftingBuildingUI alchemistPrefab;

    [SerializeField]
    IdleBuildingUI minePrefab;

    [SerializeField]
    CastleBuildingUI castlePrefab;

    public GameObject terrain;
    public GameObject underground;
    
    CraftingBuildingUI _alchemists;
    public CraftingBuildingUI alchemists
    {
        get
        {
            // Unity's overloaded bool conversion treats a destroyed object as false, so a
            // destroyed building is instantiated again on the next access.
            if (!_alchemists)
            {
                _alchemists = Instantiate(alchemistPrefab, transform).GetComponent<CraftingBuildingUI>();
            }
            return _alchemists;
        }
    }

    IdleBuildingUI _mine;
    public IdleBuildingUI mine
    {
        get
        {
            if (!_mine)
            {
                _mine = Instantiate(minePrefab, transform).GetComponent<IdleBuildingUI>();
            }
            return _mine;
        }
    }

    CastleBuildingUI _castle;
    public CastleBuildingUI castle
    {
        get
        {
            if (!_castle)
            {
                _castle = Instantiate(castlePrefab, transform).GetComponent<CastleBuildingUI>();
            }
            return _castle;
        }
    }

    void Awake()
    {
        instance = this;
    }
}
