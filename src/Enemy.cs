using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Enemy")]
[System.Serializable]
public class Enemy : ScriptableObject {
    [Header("General")]
    public string name;
    public string key;

    public GameObject prefab;
    public Sprite[] bodyParts; //!< Chested [Head, Larm, Torso, Rarm, R/Lleg, F]

    public GameObject rangedProjectilePrefab;
}
