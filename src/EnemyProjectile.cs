/*
 * Enemy projectile that damages the first character it touches and then destroys itself. It
 * removes itself anyway after its lifetime, and while descending it sinks at a steady rate until
 * it touches something other than an enemy.
 */
using UnityEngine;

public class EnemyProjectile : MonoBehaviour
{
    private int damage;
    
    private bool projectileDescending;

    public void Init(int damage, float lifetime, bool projectileTracksDown)
    {
        this.damage = damage;
        projectileDescending = projectileTracksDown;

        // Calls the private parameterless Destroy below by name once the lifetime has passed.
        Invoke("Destroy", lifetime);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // A character takes the damage and the projectile is destroyed at the end of the frame;
        // the code after this still runs.
        AnimatedCharacter character = other.gameObject.GetComponent<AnimatedCharacter>();

        if (character != null)
        {
            character.Hit(damage, DamageSource.RANGED);
            Destroy(gameObject);
        }

        //Ignore enemy collisions
        EnemyController enemy = other.gameObject.GetComponent<EnemyController>();
        
        if (enemy != null)
        {
            return;
        }

        //Disable tracking down for non enemy collisions (fall to ground)
        projectileDescending = false;
        
    }

    private void Update()
    {
        if (projectileDescending)
        {
            float lerpSpeed = Time.deltaTime * 5;
            // Sinks 5 units per second, frame-rate independent.
            gameObject.transform.position = gameObject.transform.position.CopyWithY(gameObject.transform.position.y - lerpSpeed);
        }
    }

    private void Destroy()
    {
        Destroy(gameObject);
    }
}
