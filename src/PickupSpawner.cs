/*
 * Creates, tracks and clears every pickup in a run. Init must be called first, because it caches
 * the camera transform and creates the tracking list that every spawn and removal uses.
 * StartSpawning runs a loop that, at random intervals, spawns a weighted pickup type and clears
 * pickups left behind the camera. Enemy deaths, chests, character discoveries and direct coin
 * requests spawn pickups on demand. Every spawn goes through InstantiatePickup, which picks the
 * prefab, sets position, gravity and launch impulse, and records the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class PickupSpawner : MonoBehaviour
{
    public PickupDatabase pickupDatabase;
    public ItemDatabase itemDatabase;
    public GameObject pickupsParent;
    [Header("Pickup prefabs")]
    public GameObject coinPrefab;
    public GameObject chestPrefab;
    public GameObject heartPrefab;
    public GameObject itemPrefab;
    public GameObject coin5Prefab;
    
    [Header("Customisable properties")]
    public float spawnFromCameraOffsetX;
    public float maxSimultaneousAutoPickups;
    public float minDistanceForSpawn;
    public float pickupAutoDespawnLeftPosition;
    public float chanceOfItemDrop;

    public GameObject passiveFeedbackTextPrefab;

    private SessionManager gameSceneManager;
    private Transform cameraTransform;
    private List<GameObject> allPickupObjects;
    private float lastSpawnXPos;

    public void Init(SessionManager gameSceneManager)
    {
        this.gameSceneManager = gameSceneManager;
        cameraTransform = Camera.main.transform;
        allPickupObjects = new List<GameObject>();
    }
 
    public void StartSpawning()
    {
        lastSpawnXPos = -10;
        // The coroutine is started by name so that StopSpawning can stop it by the same name.
        StartCoroutine("AutomatedSpawner");
    }

    public void StopSpawning()
    {
        StopCoroutine("AutomatedSpawner");
    }
    
    private IEnumerator AutomatedSpawner()
    {
        while (true)
        {
            // The wait is drawn fresh on each pass. Despawning below runs on every pass, whether
            // or not a pickup was spawned.
            yield return new WaitForSeconds(SessionManager.instance.currentRun.pickupRate.RandomValue());
            
            if (CheckCanAutoSpawn())
            {
                SpawnPickupAuto();
            }
            
            DespawnPassedPickups();
        }
    }

    private bool CheckCanAutoSpawn()
    {
        // Auto pickups appear only while enemy spawning is enabled.
        if (!SessionManager.instance.enemySpawner.spawningEnabled)
        {
            return false;
        }

        // Nor too close to the last pickup, nor past the cap on pickups shown at once.
        if (Mathf.Abs((cameraTransform.position.x + spawnFromCameraOffsetX) - lastSpawnXPos) < minDistanceForSpawn
            || allPickupObjects.Count(x => x != null && x.activeSelf) >= maxSimultaneousAutoPickups)
        {
            return false;
        }
        
        return true;
    }
    
    public void SpawnPickupAuto()
    {
        // HEART is kept as the fallback when the loop below selects nothing, and an empty weight
        // array spawns nothing at all.
        Pickup.PrefabType chosenType = Pickup.PrefabType.HEART;

        float[] weights = SessionManager.instance.currentRun.pickupData.weighting;

        if (weights.Length == 0)
        {
            return;
        }
        float total = weights.Sum();
        float rndWeight = UnityEngine.Random.Range(0, total);
        float compare = 0;
        // Selection is cumulative, and weights and pickups are matched by index. For example,
        // weights [2, 0, 3] give a total of 5. A roll of 3.5 passes the first bucket at 2, skips
        // the zero weight and lands in the third at 5, so pickups[2] is chosen.
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] == 0f)
            {
                continue;
            }
    
            compare += weights[i];
            if (rndWeight <= compare)
            {
                chosenType = SessionManager.instance.currentRun.pickupData.pickups[i];
                break;
            }
        }
        
        // Search database for matching type
        Pickup chosenPickup = pickupDatabase.pickups.Find(x => x.prefabType == chosenType);

        // The first database entry with the chosen prefab type is used, and nothing spawns if
        // there is none. Vector3.zero is passed because InstantiatePickup places AUTO entries
        // relative to the camera instead.
        if (chosenPickup != null)
        {
            InstantiatePickup(chosenPickup, Vector3.zero, null);
        }
    }

    public void SpawnPickupsFromEnemy(EnemyData enemyData, int difficulty, Transform enemyTransform) 
    {
        // The quantity is rolled once, then doubled for every active party member whose ENEMY_LOOT
        // passive fires. A roll of 3 with two such members firing becomes 12.
        int quantity = enemyData.dropQuantity.RandomValue();

        List<AnimatedCharacter> activeCharacters = PartyController.instance.GetActiveParty();

        // Check if it is affected by the passive ENEMY_LOOT
        foreach (AnimatedCharacter activeCharacter in activeCharacters)
        {
            if (activeCharacter.GetPassive() == null) continue;
            PassiveAbilityModule.TypeID characterPassive = activeCharacter.snapshot.character.passiveAbilityModule.typeID;
            
            if (characterPassive == PassiveAbilityModule.TypeID.ENEMY_LOOT)
            {
                bool abilityUnleashed = activeCharacter.GetPassive().PerformAbility();
                
                if (abilityUnleashed)
                {
                    quantity *= 2;
                }
            }
        }
        
        List<ItemStack> dropItems = ItemManager.instance.GetRandomItems(enemyData.shortCode, quantity, enemyData.dropChance, enemyData.allowDuplicateDrops);

        foreach (var item in dropItems)
        {
            // Spawn one pickup object for each item dropped to not group the items
            for (int i = 0; i < item.amount; ++i)
            {
                // Each unit becomes its own ITEM pickup at the enemy's position, provided the ITEM
                // entry is not AUTO. An item that converts to gold becomes a coin pickup instead,
                // as InstantiatePickup decides.
                InstantiatePickup(pickupDatabase.pickups.Find(x => x.prefabType == Pickup.PrefabType.ITEM), 
                    enemyTransform.position,
                    ItemManager.instance.FindItem(item.shortCode));
            }
        }
    }

    public void SpawnPickFromCharacter(Transform characterTransform)
    {
        StartCoroutine(SpawnPickCharacterDiscovery(characterTransform));
    }

    private IEnumerator SpawnPickCharacterDiscovery(Transform characterTransform)
    {
        float spawnHeight = 1.3f;
        float textAdditionalOffset = 0.3f;
        
        // coin as currently the default reward
        Pickup chosenPickup = pickupDatabase.pickups.Find(x => x.prefabType == Pickup.PrefabType.COIN);
        
        GameObject prefabObject;
        // The database must hold a COIN entry, because chosenPickup is dereferenced here. Since
        // the search asks for COIN, this switch always resolves to coinPrefab.
        switch (chosenPickup.prefabType)
        {
            case Pickup.PrefabType.HEART:
                prefabObject = heartPrefab;
                break;
            case Pickup.PrefabType.COIN:
                prefabObject = coinPrefab;
                break;
            case Pickup.PrefabType.CHEST:
                prefabObject = chestPrefab;
                break;
            case Pickup.PrefabType.COIN_5:
                prefabObject = coin5Prefab;
                break;
            default:
                prefabObject = coinPrefab;
                break;
        }

        // The display coin and its "Found" text are children of the character, so they follow it
        // while rising.
        GameObject pickupObject = Instantiate(prefabObject);
        pickupObject.transform.SetParent(characterTransform);
        pickupObject.transform.position = characterTransform.position;

        GameObject passiveFeedbackObject = Instantiate(passiveFeedbackTextPrefab);
        passiveFeedbackObject.transform.SetParent(characterTransform);
        passiveFeedbackObject.transform.position = characterTransform.position;
        
        // Render on top of any other sprite
        var passiveRenderer = passiveFeedbackObject.GetComponent<Renderer>();
        passiveRenderer.sortingLayerName = "Character";
        passiveRenderer.sortingOrder = 0;

        passiveFeedbackObject.GetComponent<TextMeshPro>().text = "Found";

        // Set object to "inactive"
        pickupObject.GetComponent<CoinPickupBehaviour>().enabled = false;
        // With its collider off and its Rigidbody2D destroyed, the display coin can neither be
        // collected nor fall. The real pickup is spawned separately at the end.
        pickupObject.GetComponent<CircleCollider2D>().enabled = false;
        Destroy(pickupObject.GetComponent<Rigidbody2D>());

        float moveProgress = 0;

        // Progress rises by 0.15 every 0.05 seconds: 0.15, 0.30 and so on to 0.90. The next step
        // reaches 1.05 and ends the loop after seven steps, about 0.35 seconds. Vector3.Lerp
        // clamps the final overshoot.
        while (moveProgress < 0.99f)
        {
            yield return new WaitForSeconds(0.05f);

            moveProgress += 0.15f;

            pickupObject.transform.position = Vector3.Lerp(characterTransform.position, 
                characterTransform.position.CopyWithY(spawnHeight),
                moveProgress);
        
            passiveFeedbackObject.transform.position = Vector3.Lerp(characterTransform.position, 
                characterTransform.position.CopyWithY(spawnHeight + textAdditionalOffset),
                moveProgress);
        }

        passiveFeedbackObject.transform.position = characterTransform.position.CopyWithY(spawnHeight + textAdditionalOffset);
        pickupObject.transform.position = characterTransform.position.CopyWithY(spawnHeight);

        yield return new WaitForSeconds(1);

        Destroy(pickupObject);
        Destroy(passiveFeedbackObject);
        // The display coin is replaced by a real, collectable coin that is added to the tracked
        // list. Its final position depends on the COIN entry's spawn type.
        InstantiatePickup(chosenPickup, characterTransform.position.CopyWithY(spawnHeight), null);
    }
    
    public void SpawnPickupsFromChest(int totalSpawnedItems, Transform chestTransform)
    {
        List<Pickup> spawnableFromChest = new List<Pickup>();
        // Only entries marked FROM_CHEST are candidates, and each is equally likely regardless of
        // any weighting.
        spawnableFromChest.AddRange(pickupDatabase.pickups.FindAll(x => x.spawnType == Pickup.SpawnType.FROM_CHEST));

        for (int i = 0; i < totalSpawnedItems; i++)
        {
            // Random.Range with integers excludes the upper bound, so the index stays valid. The
            // database needs at least one FROM_CHEST entry whenever totalSpawnedItems is positive.
            Pickup chosenPickup = spawnableFromChest[(Random.Range(0, spawnableFromChest.Count))];
            InstantiatePickup(chosenPickup, chestTransform.position, null);
        }
    }

    public void SpawnCoinsFromPoint(int totalSpawnedItems, Vector3 spawnPos)
    {
        // The first COIN entry is used for every coin. A zero or negative totalSpawnedItems spawns
        // nothing.
        Pickup chosenPickup = pickupDatabase.pickups.Find(x => x.prefabType == Pickup.PrefabType.COIN);
        
        for (int i = 0; i < totalSpawnedItems; i++)
        {
            InstantiatePickup(chosenPickup, spawnPos, null);
        }
    }

    private void InstantiatePickup(Pickup chosenPickup, Vector3 spawnPosition, Item relevantItem)
    {
        // An item convertible to gold is shown as a coin instead. A conversion amount above 1
        // gives COIN_5, otherwise COIN, so an amount of 5 yields COIN_5 and 1 yields COIN.
        var prefabTypeOverride = chosenPickup.prefabType; 
        if (relevantItem != null && relevantItem.currencyConversionType == Currency.GOLD)
        {
            prefabTypeOverride = relevantItem.currencyConversionAmount > 1 ? Pickup.PrefabType.COIN_5 : Pickup.PrefabType.COIN;
        }
        
        GameObject prefabObject;
        switch (prefabTypeOverride)
        {
            case Pickup.PrefabType.HEART:
                prefabObject = heartPrefab;
                break;
            case Pickup.PrefabType.COIN:
                prefabObject = coinPrefab;
                break;
            case Pickup.PrefabType.CHEST:
                prefabObject = chestPrefab;
                break;
            case Pickup.PrefabType.ITEM:
                prefabObject = itemPrefab;
                break;
            case Pickup.PrefabType.COIN_5:
                prefabObject = coin5Prefab;
                break;
            default:
                prefabObject = coinPrefab;
                break;
        }

        GameObject pickupObject = Instantiate(prefabObject);
        // SetParent keeps the world position, so the object sits where the prefab put it until the
        // spawn-type switch below moves it.
        pickupObject.transform.SetParent(pickupsParent.transform);

        // The height offset is drawn for every spawn, but only AUTO placement uses it.
        float heightOffset = Random.Range(chosenPickup.spawnMinHeight, chosenPickup.spawnMaxHeight);
        switch (chosenPickup.spawnType)
        {
            case Pickup.SpawnType.AUTO:
                // When the spawn position is relevant (ie. change the side due to terrain - set spawn location in relation to camera.
                Vector3 spawnPos = new Vector3(
                    cameraTransform.position.x + spawnFromCameraOffsetX,
                    cameraTransform.position.y + SessionManager.instance.terrainController.DEFAULT_TERRAIN_HEIGHT + heightOffset,
                    0);
                // The terrain controller returns a corrected x for the candidate position, which
                // replaces the camera-based x.
                float correctedSpawnXPos = SessionManager.instance.terrainController.GetNextClearPosition(spawnPos.x);
                spawnPos = spawnPos.CopyWithX(correctedSpawnXPos);
                pickupObject.transform.position = spawnPos;
                break;
            
            // Otherwise spawn relative to death of character.
            // Spawn FROM CHESTS are based off chest origin.
            case Pickup.SpawnType.FROM_CHEST:
            // spawnPosition is used only for these two types. An NA entry keeps the prefab's own
            // position.
            case Pickup.SpawnType.FROM_NPC_DEATH:
                pickupObject.transform.position = spawnPosition;
                break;
        }


        // Tracking every spawned object lets despawning and the removal methods find it later.
        // Collected pickups only deactivate, so they stay listed until they are removed.
        allPickupObjects.Add(pickupObject);
        lastSpawnXPos = pickupObject.transform.position.x;

        // LEVITATE pickups float with zero gravity. Every other anchor gets normal gravity,
        // including projectiles, which then arc down.
        pickupObject.GetComponent<Rigidbody2D>().gravityScale = chosenPickup.anchor == Pickup.Anchor.LEVITATE ? 0 : 1;

        // Only true ITEM pickups need Init, because gold-converted items were switched to a coin
        // prefab above.
        if (prefabTypeOverride == Pickup.PrefabType.ITEM)
        {
            pickupObject.GetComponent<ItemPickupBehaviour>().Init(relevantItem.shortCode);
        }

        if (chosenPickup.anchor == Pickup.Anchor.PROJECTILE)
        {
            // Both impulse components are drawn from 0.5 to 1, so the pickup is thrown up and to
            // the right. A draw of (0.7, 0.9) with a force of 4 gives an impulse of (2.8, 3.6).
            pickupObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(0.5f, 1f), Random.Range(0.5f, 1f)) * chosenPickup.projectileForce,
                ForceMode2D.Impulse);
        }
    }

    public void RemovePickup(GameObject pickupObject)
    {
        allPickupObjects.Remove(pickupObject);
        Destroy(pickupObject);
    }

    private void DespawnPassedPickups()
    {
        // Objects are collected first and removed afterwards, because removing from
        // allPickupObjects while iterating over it would throw.
        List<GameObject> toRemove = new List<GameObject>();
        
        foreach(GameObject examined in allPickupObjects)
        {
            // A pickup is removed once it trails the camera by more than
            // pickupAutoDespawnLeftPosition. With the camera at 50, a pickup at 30 and a limit of
            // 15, the gap of 20 exceeds 15, so the pickup goes.
            if (cameraTransform.position.x - examined.transform.position.x > pickupAutoDespawnLeftPosition)
            {
                toRemove.Add(examined);
            }
        }

        foreach (GameObject removalObj in toRemove)
        {
            RemovePickup(removalObj);
        }
    }

    public void RemoveAll()
    {
        foreach (GameObject pickup in allPickupObjects)
        {
            // Objects are destroyed while iterating, and the list is cleared only afterwards,
            // since changing it inside the loop would throw.
            Destroy(pickup);
        }
        
        allPickupObjects.Clear();
    }

    public void RemoveAllNearPoint(float XPosition, float distance)
    {
        List<GameObject> toRemove = new List<GameObject>();
        
        foreach (GameObject pickup in allPickupObjects)
        {
            // The range is inclusive and uses x only. XPosition 10 and distance 2 remove pickups
            // with x from 8 to 12, at any height.
            if (Mathf.Abs(pickup.transform.position.x - XPosition) <= distance)
            {
                toRemove.Add(pickup);
            }
        }
    
        foreach (GameObject removalObj in toRemove)
        {
            allPickupObjects.Remove(removalObj);
            Destroy(removalObj);
        }
    }
}
