/*
 * Rolls for extra enemy loot, using a percent chance read from a curve at the owner's level.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Passive EnemyLoot")]
public class PassiveEnemyLoot : PassiveAbilityModule {
    public AnimationCurve extraLootChance;
    private AnimatedCharacter character;

    public override void Init(AnimatedCharacter character) {
        this.character = character;
        base.Init(character);
    }

    public override bool PerformAbility() {

        var chance = (int)extraLootChance.Evaluate(character.characterLevel);

        // Range gives 0 to 99, so a chance of 25 succeeds one time in four.
        return UnityEngine.Random.Range(0, 100) < chance;
    }
}
