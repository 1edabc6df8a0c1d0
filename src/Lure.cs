/*
 * Special attack that shows a green speech line above the caster, then passes numExtraEnemies to
 * the enemy spawner's gather trigger.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Forever Quest/Special Attacks/Lure")]
public class Lure : SpecialAttackModule
{
    public int numExtraEnemies;

    public override void PerformAttack(AnimatedCharacter animatedCharacter)
    {
        TextRiser.SpawnText(animatedCharacter.gameObject, "Yo momma!", 1.5f, 1.5f, Color.green, 0.2f, false, 0.1f, Camera.main);
        SessionManager.instance.enemySpawner.TriggerGatherEnemies(numExtraEnemies);
    }
}
