/*
 * Spawns enemies ahead of the camera from a timed coroutine and tracks every instance it creates
 * in one list. Setup picks the run's boss count, Init captures the camera and creates the list,
 * and StartSpawning begins the loop, so all three must run first; campfireManager must also be
 * assigned. Each pass waits a delay from the run's spawn-rate curve, checks that spawning is
 * allowed and the camera has moved far enough, then places a boss at its progress threshold or a
 * regular enemy with random extras. Each pass also destroys enemies left far behind, while kills
 * come back through RecordEnemyKill and TagKilledBoss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public GameObject enemyParent;
    /// <summary>
    /// Chance out of 100 for each of the numberOfPotentialBonusEnemies rolls made after a regular
    /// spawn.
    /// </summary>
    public int bonusEnemySpawnPercent = 10;
    public int numberOfPotentialBonusEnemies = 2;
    
    [HideInInspector] public CampfireManager campfireManager;

    [Header("Customisable params")]
    public Vector2 spawnFromCameraOffset;
    public float minDistanceForSpawn;
    public float enemyAutoDespawnLeftPosition;

    public bool killedBoss { get; private set; }
    public Dictionary<string, int> enemiesKilledCurrentRun { get; private set; }
    public bool spawningEnabled 
    {
        get 
        {  
            // Spawning pauses while any tracked object is a boss or the campfire manager is in any
            // state but NONE.
            if (allEnemyObjects.Find(x => x.GetComponent<EnemyController>().enemyDetail.isBoss) == null && SessionManager.instance.campfireManager.currentState == CampfireManager.State.NONE)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    private SessionManager gameSceneManager;

    private Transform cameraTransform;

    private List<GameObject> allEnemyObjects;

    private float lastSpawnXPos;

    private int extraEnamiesToSpawn;

    private RunData currentRun;

    private int bossCount;
    private int totalBosses;

    private bool firstDeathChecked = false;

    /// <summary>
    /// Must precede StartSpawning, since the tracked list is created here.
    /// </summary>
    public void Init(SessionManager gameSceneManager)
    {
        this.gameSceneManager = gameSceneManager;

        cameraTransform = Camera.main.transform;

        allEnemyObjects = new List<GameObject>();
    }

    public void StartSpawning()
    {
        // Starting at -10 lets the first spawn pass the distance check from a camera near the
        // origin. The kill tally restarts with each run.
        lastSpawnXPos = -10;
        StartCoroutine("Spawner");
        enemiesKilledCurrentRun = new Dictionary<string, int>();
    }

    public void StopSpawning()
    {
        StopCoroutine("Spawner");
    }

    /// <summary>
    /// Spreads bosses over the first 80% of campfire progress: with two bosses, the first appears
    /// past 0.4 and the second past 0.8. The zero guard avoids dividing by zero.
    /// </summary>
    private float NextBossPosition()
    {
        if (totalBosses == 0)
        {
            return 1f;
        }
        return 0.8f * ((float)(bossCount + 1) / totalBosses) ;
    }

    private IEnumerator Spawner()
    {
        while (true)
        {
            float enemySpawnMinDelay;
            float enemySpawnMaxDelay;

            GetEnemySpawnDelay(out enemySpawnMinDelay, out enemySpawnMaxDelay);

            yield return new WaitForSeconds(UnityEngine.Random.Range(enemySpawnMinDelay, enemySpawnMaxDelay));

            if (CheckCanSpawn())
            {
                Vector3 spawnPos = new Vector3(cameraTransform.position.x + spawnFromCameraOffset.x,
                        cameraTransform.position.y + spawnFromCameraOffset.y + SessionManager.instance.terrainController.DEFAULT_TERRAIN_HEIGHT,
                        0f);

                // The spawn x is snapped to a clear terrain position before it is used.
                float alignedX = SessionManager.instance.terrainController.GetNextClearPosition(spawnPos.x);

                spawnPos = spawnPos.CopyWithX(alignedX);

                // At most one boss spawns per pass, and only while some remain for this run.
                if(bossCount < totalBosses && campfireManager.GetPercentageProgressTowardsCampfire() > NextBossPosition())
                {
                    bossCount += 1;
                    SpawnBoss(spawnPos);
                } else
                {
                    SpawnEnemy(spawnPos, -1);

                    int nearbyEnemies = 0;

                    // Each success is placed one sprite width further right, so extras land at +1
                    // and +2 widths from the main enemy.
                    for (int i = 0; i < numberOfPotentialBonusEnemies; i++)
                    {
                        if (Random.Range(0, 100) < bonusEnemySpawnPercent)
                        {
                            SpawnEnemy(spawnPos, nearbyEnemies);
                            nearbyEnemies += 1;
                        }
                    }
                }                
            }

            // Runs on every pass, even when nothing spawned.
            DespawnPassedEnemies();
        }
    }

    private bool CheckCanSpawn()
    {
        if (!spawningEnabled)
        {
            return false;
        }

        // The camera must have moved at least minDistanceForSpawn from the last spawn's x.
        if(Mathf.Abs((cameraTransform.position.x + spawnFromCameraOffset.x) - lastSpawnXPos) < minDistanceForSpawn)
        {
            return false;
        }

        return true;
    }

    private void SpawnEnemy(Vector3 spawnPos, int multiIndex, EnemyData enemyDetail = null)
    {
        if (enemyDetail == null)
        {
            // Picks a random non-boss from the run's enemy names.
            enemyDetail = EnemyManager.instance.GetEnemy(currentRun.enemyNames.FindAll(x => !EnemyManager.instance.GetEnemy(x).isBoss).RandomItem());
        }

        GameObject newEnemy = GameObject.Instantiate(enemyDetail.enemyPrefabInfo.prefab);

        newEnemy.transform.SetParent(enemyParent.transform);

        if (multiIndex != -1)
        {

            // Uses the new enemy's own sprite width for the offset.
            spawnPos = new Vector3(spawnPos.x + (newEnemy.GetComponent<SpriteRenderer>().bounds.size.x *  (multiIndex + 1)), spawnPos.y, spawnPos.z);
        }
            newEnemy.transform.position = spawnPos;

        // Extras move this further right, so the next distance check counts from the rightmost
        // enemy.
        lastSpawnXPos = newEnemy.transform.position.x;

        allEnemyObjects.Add(newEnemy);

        // Difficulty is the run's difficulty curve at the current campfire progress, rounded: a
        // curve value of 2.6 gives 3.
        int difficulty = Mathf.RoundToInt(currentRun.difficulty.Evaluate(campfireManager.GetPercentageProgressTowardsCampfire()));

        // Runs after positioning because the controller takes its patrol origin from the
        // transform.
        newEnemy.GetComponent<EnemyController>().Init(this, gameSceneManager.playerPartyParent, enemyDetail, difficulty);

        // Only GROUNDED enemies get gravity; all others float.
        newEnemy.GetComponent<Rigidbody2D>().gravityScale = enemyDetail.enemyAnchorType == EnemyAnchorType.GROUNDED ? 1 : 0;
    }

    private void SpawnBoss(Vector3 spawnPos, EnemyData enemyDetail= null)
    {
        // Every tracked enemy is destroyed before a boss arrives.
        RemoveAll();
        if (enemyDetail == null)
        {
            enemyDetail = EnemyManager.instance.GetEnemy(currentRun.enemyNames.FindAll(x => EnemyManager.instance.GetEnemy(x).isBoss).RandomItem());
        }

        if (enemyDetail == null)
        {
            // Logs an error when the run defines no boss.
            Debug.LogError("Tried to spawn a boss, but no bosses defined in " + currentRun.shortCode);
        }

        SpawnEnemy(spawnPos, -1, enemyDetail);

        // Party passives are told a boss encounter has begun; TagKilledBoss sends the matching
        // end.
        PartyController.instance.GetPartyPassives(true).ForEach(x => x.OnBossEncounterChange(true));
    }

    public void RemoveEnemy(GameObject enemyObject)
    {
        allEnemyObjects.Remove(enemyObject);
        Destroy(enemyObject);
    }

    /// <summary>
    /// Counts kills per shortCode and needs StartSpawning to have created the dictionary. The
    /// first-kill telemetry is sent once per device, guarded by a PlayerPrefs key, and checked once
    /// per spawner through firstDeathChecked.
    /// </summary>
    public void RecordEnemyKill(string enemyKey)
    {
        if(enemiesKilledCurrentRun.ContainsKey(enemyKey))
        {
            enemiesKilledCurrentRun[enemyKey] += 1;
        } else
        {
            enemiesKilledCurrentRun.Add(enemyKey, 1);
        }

        if (!firstDeathChecked)
        {
            if (!PlayerPrefs.HasKey("TELEMETRY_FIRST_ENEMY_KILL"))
            {
                Telemetry.Telemetry.SendTelemetry("first_enemy_killed", "1");
                PlayerPrefs.SetInt("TELEMETRY_FIRST_ENEMY_KILL", 1);
            }
            firstDeathChecked = true;
        }
    }

    private void DespawnPassedEnemies()
    {
        // Removal is split from the scan, because removing from a list during foreach throws.
        List<GameObject> enemiesToDespawn = new List<GameObject>();

        foreach (GameObject enemy in allEnemyObjects)
        {
            // With the camera at x 20, an enemy at 5 and a threshold of 10, the gap of 15 exceeds
            // it and the enemy is removed.
            if(cameraTransform.position.x - enemy.transform.position.x > enemyAutoDespawnLeftPosition)
            {
                enemiesToDespawn.Add(enemy);
            }
        }

        foreach (GameObject enemy in enemiesToDespawn)
        {
            RemoveEnemy(enemy);
        }
    }

    public void RemoveAll()
    {
        foreach (GameObject enemy in allEnemyObjects)
        {
            Destroy(enemy);
        }

        allEnemyObjects.Clear();
    }

    /// <summary>
    /// Compares x only and includes enemies exactly at distance.
    /// </summary>
    public void RemoveAllNearPoint(float XPosition, float distance)
    {
        List<GameObject> enemiesToRemove = new List<GameObject>();

        foreach (GameObject enemyObject in allEnemyObjects)
        {
            if (Mathf.Abs(enemyObject.transform.position.x - XPosition) <= distance)
            {
                enemiesToRemove.Add(enemyObject);
            }
        }

        foreach (GameObject enemyObject in enemiesToRemove)
        {
            allEnemyObjects.Remove(enemyObject);
            Destroy(enemyObject);
        }
    }

    /// <summary>
    /// Uses full 2D distance and respects each enemy's invulnerability; enemies already dead return
    /// early in Hit.
    /// </summary>
    public void HitAllNearPoint(Vector2 position, float distance, int damage)
    {
        foreach (GameObject enemyObject in allEnemyObjects)
        {
            if (Vector2.Distance(enemyObject.transform.position, position) <= distance)
            {
                enemyObject.GetComponent<EnemyController>().Hit(damage, false);
            }
        }
    }

    /// <summary>
    /// Damage is computed per enemy by the attacking character from that enemy's data.
    /// </summary>
    public void HitAllInContact(Collider2D testCollider, AnimatedCharacter character)
    {
        foreach (GameObject enemyObject in allEnemyObjects)
        {
            if (Physics2D.IsTouching(testCollider, enemyObject.GetComponent<Collider2D>()))
            {
                EnemyController enemyController = enemyObject.GetComponent<EnemyController>();
                enemyController.Hit(character.GetAttackDamage(enemyController.enemyDetail), false);
            }
        }
    }

    public void KillAll()
    {
        foreach (GameObject enemyObject in allEnemyObjects)
        {
            EnemyController enemyController = enemyObject.GetComponent<EnemyController>();
            // Damage equal to current health, ignoring invulnerability, brings every live tracked
            // enemy to zero.
            enemyController.Hit(enemyController.currentHealth, true);
        }
    }

    /// <summary>
    /// The curve gives a centre time: a value of 3 gives a delay of 2 to 3.2 s, and a value of 1
    /// gives 0.2 to 1.2 s because the minimum is clamped at 0.2.
    /// </summary>
    private void GetEnemySpawnDelay(out float enemySpawnMinDelay, out float enemySpawnMaxDelay)
    {
        float percentageProgressTowardsCampfire = campfireManager.GetPercentageProgressTowardsCampfire();

        float enemySpawnTime = currentRun.spawnRate.Evaluate(percentageProgressTowardsCampfire);

        enemySpawnMinDelay = Mathf.Max(0.2f, enemySpawnTime - 1);
        enemySpawnMaxDelay = enemySpawnTime + 0.2f;
    }

    /// <summary>
    /// Stores the count and starts the coroutine by name.
    /// </summary>
    public void TriggerGatherEnemies(int amount)
    {
        extraEnamiesToSpawn = amount;

        StartCoroutine("GatherEnemies");
    }

    /// <summary>
    /// Passives hear the encounter end on every call, but killedBoss is set only once every boss
    /// has spawned: with two bosses, killing the first leaves bossCount 1 and returns early.
    /// </summary>
    public void TagKilledBoss(bool killed)
    {
        PartyController.instance.GetPartyPassives(true).ForEach(x => x.OnBossEncounterChange(false));

        if(bossCount < totalBosses) {
            return;
        }

        killedBoss = killed;
    }

    public void Setup(RunData currentRun)
    {
        this.currentRun = currentRun;
        // The boss count is drawn from the run's range; a run with zero bosses counts as already
        // cleared.
        totalBosses = currentRun.bosses.RandomValue();
        bossCount = 0;

        killedBoss = totalBosses == 0;
    }
}
