/*
 * Special attack that shows a green speech line above the caster, then tells the session's enemy
 * spawner to kill all enemies.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Forever Quest/Special Attacks/Kill All")]
public class KillAll : SpecialAttackModule
{
    public override void PerformAttack(AnimatedCharacter animatedCharacter)
    {
        TextRiser.SpawnText(animatedCharacter.gameObject, "Death to all!", 1.5f, 1.5f, Color.green, 0.2f, false, 0.1f, Camera.main);
        SessionManager.instance.enemySpawner.KillAll();
    }
}
