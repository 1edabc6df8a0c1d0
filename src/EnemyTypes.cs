/*
 * How an enemy is defined in EnemyData. NA in EnemyType and EnemyAnchorType means "any" where
 * passives and quests filter by them.
 */
public enum EnemyType
{
    NA,
    GOBLIN,
    OGRE,
    SKELETON
}

/// <summary>
/// GROUNDED enemies fall under gravity; FLYING ones hold their height.
/// </summary>
public enum EnemyAnchorType
{
    GROUNDED,
    FLYING,
    NA
}

public enum EnemyMovementType
{
    STATIC,
    JUMPING,
    PATROL,
    WITH_PLAYER
}

/// <summary>
/// MELEE enemies hurt by touch only; RANGED ones also shoot projectiles.
/// </summary>
public enum EnemyAttackType
{
    MELEE,
    RANGED
}

/// <summary>
/// TRAJECTORY projectiles are thrown up and back in an arc; STRAIGHT ones fly along projectileAngle.
/// </summary>
public enum EnemyProjectileType
{
    TRAJECTORY,
    STRAIGHT
}
