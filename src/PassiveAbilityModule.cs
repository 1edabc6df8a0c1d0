/*
 * Base asset for passive abilities: the game calls these hooks at its events, and each subclass
 * overrides only the ones it needs. By default they do nothing, report no ability performed and
 * pass damage through unchanged.
 */
using UnityEngine;

public class PassiveAbilityModule : ScriptableObject {
    public enum TypeID {
		NA = 0,
		SHIELD_ON_HIT = 1,
        ENEMY_LOOT = 2
	}

    public string key;
    public string playerFacingName;
    public TypeID typeID;
    public int executionPriority;
    public virtual void Init(AnimatedCharacter character) {}
    public virtual void OnLeaderChange() {}
    public virtual bool PerformAbility() { return false; }
    public virtual void OnUpdate() {}
    public virtual void OnCharacterDied(AnimatedCharacter deadCharacter) {}
    public virtual void OnBossEncounterChange(bool inBossEncounter) {}
    public virtual int OnDealDamage(EnemyData target, int damage) { return damage; }
    /// <summary>
    /// Overrides may change successfulHit and damage through ref, and calling base keeps whatever
    /// they set.
    /// </summary>
    public virtual void OnTakeDamage(DamageSource source, ref bool successfulHit, ref int damage) {}
    public virtual void OnAttack() {}
    public virtual void OnArrivedCampfire() {}
    public virtual void OnBeginRun() {}
}
