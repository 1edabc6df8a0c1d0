/*
 * Special attack that shows a green speech line above the caster, then heals the party's active
 * character by healAmount.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Forever Quest/Special Attacks/Heal")]
public class Heal : SpecialAttackModule
{
    public int healAmount;

    public override void PerformAttack(AnimatedCharacter animatedCharacter)
    {
        TextRiser.SpawnText(animatedCharacter.gameObject, "Chin-up guys!", 1.5f, 1.5f, Color.green, 0.2f, false, 0.1f, Camera.main);
        PartyController.instance.ActiveCharacter.Heal(healAmount);
    }
}
