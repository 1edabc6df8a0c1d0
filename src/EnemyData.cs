/*
 * Holds one enemy type's tuning: health and damage scales, attack and projectile settings,
 * movement mode and its parameters, drops and jump ranges. EnemyController and EnemySpawner read
 * it.
 */
using UnityEngine;
using System;

public class EnemyData
{
    public string shortCode;
    public EnemyType enemyType;
    public bool isBoss;
    public int healthScale;
    public int damageScale;
    public EnemyAttackType attackType;
    public float rangedAttackRate;

    public EnemyProjectileType projectileType;
    public float projectileForce;
    public float projectileLifetime;
    public float projectileOffset;
    public float projectileAngle;
    public bool projectileTracksDown;


    public EnemyAnchorType enemyAnchorType;

    public EnemyMovementType enemyMovementType;
    /// <summary>
    /// Offsets from the enemy's spawn position, visited in order and looped.
    /// </summary>
    public Vector2[] patrolPoints;
    public float patrolMoveSpeed;

    public float movementDistance;
    public float walkWithYPosOffset;

    public int dropChance;
    public RangedInt dropQuantity;

    public bool overrideDefaultDrops = false;
    public bool allowDuplicateDrops = false;

    /// <summary>
    /// Excluded from serialization, so the prefab info is attached separately.
    /// </summary>
    [NonSerialized]
    public Enemy enemyPrefabInfo;

    public RangedFloat jumpTime;
    public RangedFloat jumpForceX;
    public RangedFloat jumpForceY;
    public string spriteInfo;

}   
