/*
 * Ranged attack asset that spawns a projectile and launches it with an impulse at attackAngle
 * degrees above the right-hand horizontal. Its cooldown is counted in a field on the asset and
 * ticked down by OnUpdate.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Attacks/Ranged Attack")]
public class RangedAttack : AttackModule
{
    public GameObject projectilePrefab;
    public AudioEvent attackAudio;

    public float projectileForce = 2f;
    public float attackAngle = 45f;
    public int damage = 100;
    public float projectileLifetime = 4f;
    public float attackDelay = 0.3f;

    /// <summary>
    /// The cooldown is stored on the ScriptableObject, so every character using the same asset
    /// instance shares one cooldown.
    /// </summary>
    float attackTimer = 0;

    public override void Attack(AnimatedCharacter character)
    {
        if (attackTimer > 0)
            return;

        attackTimer = attackDelay;

        attackAudio.Play(character.audioSource);
        character.characterAnimator.SetTrigger("attack");

        var obj = Instantiate(projectilePrefab);
        // The spawn point is offset half a unit right and half a unit down from the character.
        obj.transform.position = new Vector2(character.transform.position.x + 0.5f, character.transform.position.y - 0.5f);
        obj.GetComponent<CircleCollider2D>().enabled = true;

        // Example: 45 degrees gives the direction (0.707, 0.707), so a force of 2 becomes an
        // impulse of about (1.41, 1.41).
        var radAngle = Mathf.Deg2Rad * attackAngle;
        obj.GetComponent<Rigidbody2D>().AddForce(new Vector2(Mathf.Cos(radAngle), Mathf.Sin(radAngle)) * projectileForce, ForceMode2D.Impulse);
        obj.GetComponent<Projectile>().Init(damage, projectileLifetime);
    }

    public override void OnUpdate(AnimatedCharacter character)
    {
        if (attackTimer > 0)
            attackTimer -= Time.deltaTime;
    }
}
