/*
 * Describes one kind of pickup for the database. It records how the pickup is anchored, how it is
 * collected, where it spawns and which prefab represents it, plus its spawn height range and
 * launch force.
 */
using System;

[Serializable]
public class Pickup
{
    public enum Anchor { GROUNDED, LEVITATE, PROJECTILE }
    public enum InteractionType { PICKUP_ON_TOUCH, DESTROYABLE }
    public enum SpawnType { AUTO, FROM_NPC_DEATH, FROM_CHEST, NA }
    public enum PrefabType { COIN, HEART, CHEST, ITEM, COIN_5 }
    
    public string name;
    public Pickup.Anchor anchor;
    public Pickup.InteractionType interactionType;
    public Pickup.SpawnType spawnType;
    public int autoSpawnLiklihood;
    public Pickup.PrefabType prefabType;
    public float spawnMinHeight, spawnMaxHeight;
    public float projectileForce;

    /// <summary>
    /// Fields not set here keep their defaults: spawnType becomes AUTO, and heights and force
    /// become zero.
    /// </summary>
    public Pickup(string name, Pickup.Anchor anchor, Pickup.InteractionType interactionType)
    {
        this.name = name;
        this.anchor = anchor;
        this.interactionType = interactionType;
    }
}
