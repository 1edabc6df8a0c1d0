/*
 * Singleton, set in Awake, that instantiates the hitsplat prefab at a world position and parents
 * it to the given object when one is passed.
 */
using UnityEngine;

public class HitsplatSpawner : MonoBehaviour
{
    public static HitsplatSpawner instance;

    public GameObject hitsplatPrefab;

    void Awake()
    {
        instance = this;
    }

    public void SpawnHitsplat(Vector2 position, int amount, GameObject parent)
    {
        GameObject hitsplat = Instantiate(hitsplatPrefab, position, Quaternion.identity);

        if (parent != null)
        {
            hitsplat.transform.SetParent(parent.transform);
        }
    }
}
