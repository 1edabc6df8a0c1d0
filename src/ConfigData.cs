/*
 * Serializable set of game-balance values: cake limits and regeneration, starting hero level cap
 * and party slots, AnimationCurves for scaling values such as upgrade cost and craft time, unlock
 * cost tables, the banter delay range, drop and luck tables, gatcha regeneration, and enemy base
 * stats with per-level increments.
 */
using UnityEngine;

[System.Serializable]
public class ConfigData
{
    public int maxCake;
    public int startingCake;
    public int cakeGenerateFrequencyMins;
    public int cakeGenerateQuantity;

    public int startingHeroLevelCap;
    public int unlockedPartySlots;

    public AnimationCurve upgradeCost;
    public AnimationCurve potionRequirements;
    public AnimationCurve craftTimes;
    public AnimationCurve maxBankedGoldCap;
    public AnimationCurve miningGoldGenerationCurve;

    public int[] alchemyTableUnlockCosts;
    public int[] miningSlotUnlockCosts;

    public float randomBanterDelayMin;
    public float randomBanterDelayMax;

    public float[] dropRates;
    public float[] luckModifiers;

    public int gatchaGenerateUses;
    public int gatchaGenerateFrequency;

    public int enemyBaseAttack;
    public int enemyAttackPerLevel;
    public int enemyBaseHealth;
    public int enemyHealthPerLevel;
}
