/*
 * Special attack that shows a green speech line above the caster, then asks the session to slow
 * down for slowDownDuration by slowDownAmount, both set on the asset.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Forever Quest/Special Attacks/Slow Down")]
public class SlowDown : SpecialAttackModule
{
    public float slowDownDuration;
    public float slowDownAmount;

    public override void PerformAttack(AnimatedCharacter animatedCharacter)
    {
        TextRiser.SpawnText(animatedCharacter.gameObject, "Bullet Time!", 1.5f, 1.5f, Color.green, 0.2f, false, 0.1f, Camera.main);
        SessionManager.instance.SlowDown(slowDownDuration, slowDownAmount);
    }
}
