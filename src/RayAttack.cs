/*
 * Timed beam attack. Attack spawns a particle effect parented to the character for attackTime
 * seconds and opens a window. During that window, OnUpdate box-casts 4 units to the right each
 * time the timer runs out, roughly every attackRate seconds, and hits every enemy in the cast. The
 * window state is held on the asset, so characters sharing it share one window and one timer.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Special Attacks/Ray Attack")]
public class RayAttack : AttackModule
{
    public GameObject particlePrefab;

    public float attackTime;
    public float attackRate;

    bool attacking;
    float timer;
    float totalTime;

    public override void Attack(AnimatedCharacter character)
    {
        var particles = Instantiate(particlePrefab, character.transform);
        Destroy(particles, attackTime);
        attacking = true;
        // The timer is added to rather than reset, so leftover time carries over. Starting from 0
        // with attackRate 0.2, the first cast comes after about 0.2 seconds.
        timer += attackRate;
        totalTime = 0;
    }

    public override void OnUpdate(AnimatedCharacter character)
    {
        if(attacking)
        {
            // The window closes on the first update after totalTime reaches attackTime, and no
            // cast happens on that frame.
            if(totalTime >= attackTime)
            {
                attacking = false;
                return;
            }

            totalTime += Time.deltaTime;

            if (timer > 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                DoRayAttack(character);
                // The cast frame itself does not subtract deltaTime, so the real interval is
                // attackRate plus about one frame.
                timer += attackRate;
            }
            
        }
    }

    void DoRayAttack(AnimatedCharacter character)
    {
        Debug.DrawLine(character.transform.position, character.transform.position + (Vector3)Vector2.right * 4, Color.magenta);

        // A 1x1 box is swept 4 units right with no rotation, and hits on colliders without an
        // EnemyController are ignored.
        var rays = Physics2D.BoxCastAll(character.transform.position, Vector2.one, 0, Vector2.right, 4);

        foreach (var ray in rays)
        {
            var enemy = ray.transform.GetComponent<EnemyController>();
            if (enemy)
            {
                enemy.Hit(10000, true);
            }
        }
    }
}
