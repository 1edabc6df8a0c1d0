/*
 * Scales outgoing damage by damageModifier when the target matches the configured enemy type,
 * anchor type and boss kind, where NA or NONE matches anything. For boss-only setups it also plays
 * damage-boost particles on the party during boss encounters.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Passive Enemy Damage")]
public class PassiveEnemyDamageMod : PassiveAbilityModule {
    public enum BossType { NONE, NORMAL, BOSS }
    public EnemyType enemyType;
    public EnemyAnchorType anchorType;
    public BossType bossType;
    public float damageModifier;

    public override int OnDealDamage(EnemyData target, int damage) {
        int newDamage = damage;
        if (enemyType == EnemyType.NA || target.enemyType == enemyType) {
            if (anchorType == EnemyAnchorType.NA || target.enemyAnchorType == anchorType) {
                // NORMAL matches only non-boss targets and BOSS matches only bosses.
                if (bossType == BossType.NONE || (bossType == BossType.BOSS) == target.isBoss) {
                    // The cast truncates toward zero: damage 7 with a modifier of 1.5 gives 10.
                    newDamage = (int)(damage * damageModifier);
                }
            }
        }

        return base.OnDealDamage(target, newDamage);
    }

    public override void OnBossEncounterChange(bool inBossEncounter) {
        if (bossType == BossType.BOSS) {
            
            foreach (var character in PartyController.instance.GetActiveParty()) {
                if (inBossEncounter) {
                    character.damageBoostParticles.Play();
                }
                else {
                    character.damageBoostParticles.Stop();
                }
            }
        }
        base.OnBossEncounterChange(inBossEncounter);
    }
}
