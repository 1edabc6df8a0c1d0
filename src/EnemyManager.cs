using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EnemyDefinitions
{
    public List<EnemyData> enemies = new List<EnemyData>();
}

/// <summary>
/// The enemy definitions from the server, each linked to its prefab and sprites from the defaults database.
/// </summary>
public class EnemyManager : MonoBehaviour
{
    public static EnemyManager instance;

    public EnemyDefaultsDatabase enemyDefaultsDatabase;

    List<EnemyData> enemies = new List<EnemyData>();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GamesparksManager.instance.GetRuntimeData<EnemyDefinitions>("defs_enemies", OnEnemiesReceived);
    }

    void OnEnemiesReceived(EnemyDefinitions data)
    {
        enemies = data.enemies;

        // spriteInfo names the Enemy asset that holds the prefab, body parts and projectile
        foreach (EnemyData enemy in enemies)
        {
            enemy.enemyPrefabInfo = enemyDefaultsDatabase.enemies.Find(x => x.key == enemy.spriteInfo);
            if (enemy.enemyPrefabInfo == null)
            {
                Debug.LogError("No enemy defaults for " + enemy.shortCode);
            }
        }
    }

    public EnemyData GetEnemy(string shortCode)
    {
        return enemies.Find(x => x.shortCode == shortCode);
    }
}
