/*
 * Melee attack asset whose cooldown lives on the character rather than on the asset. Attack starts
 * the animation and sound and sets the character's attack timer to attackDelay. OnUpdate counts
 * that timer down, enables the attack collider and hits touching enemies once the timer is 0.05
 * seconds below attackDelay, and then disables the collider when the timer reaches zero.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Attacks/Melee Attack")]
public class MeleeAttack : AttackModule
{
    public AudioEvent attackAudio;

    public float attackDelay;
    private float startAttackDelay;

    public override void Init(AnimatedCharacter character)
    {
    }

    public override void Attack(AnimatedCharacter character)
    {
        // While the timer is running, a new press is ignored, so attackDelay also acts as the
        // cooldown.
        if (character.attackTimer > 0)
            return;

        character.characterAnimator.SetTrigger("attack");
        attackAudio.Play(character.audioSource);

        character.UpdateAttackTimer(attackDelay);
    }

    void EndAttack(AnimatedCharacter character)
    {
        character.ToggleAttacking(false);
        character.attackCollider.enabled = false;
    }

    public override void OnUpdate(AnimatedCharacter character)
    {
        if(character.attackTimer > 0)
        {
            character.UpdateAttackTimer(character.attackTimer - Time.deltaTime);

            // Example: with attackDelay 0.5 the hit lands on the first frame the timer is below
            // 0.45, and the attacking check gates this branch.
            if (!character.attacking && character.attackTimer < attackDelay - 0.05f)
            {
                character.ToggleAttacking(true);
                character.attackCollider.enabled = true;

                SessionManager.instance.enemySpawner.HitAllInContact(character.attackCollider, character);
            }

            if (character.attackTimer <= 0)
            {
                EndAttack(character);
            }
        }
    }
}
