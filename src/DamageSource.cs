/*
 * What hurt a hero: an enemy's touch, an enemy's projectile or the spikes on the ground.
 */
public enum DamageSource
{
    MELEE,
    RANGED,
    SPIKES
}
