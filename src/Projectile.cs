/*
 * Projectile that damages the first enemy it enters and destroys itself on that hit, on touching
 * Ground, or when its lifetime ends.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    int damage;
    
    public void Init(int damage, float lifetime)
    {
        this.damage = damage;
        // Invoke calls the private Destroy method by its name string, so renaming that method
        // silently disables the timeout.
        Invoke("Destroy", lifetime);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        var enemy = other.gameObject.GetComponent<EnemyController>();
        if (enemy != null)
        {
            enemy.Hit(damage, false);
            Destroy(gameObject);
        }

        if (other.gameObject.layer == LayerMask.NameToLayer("Ground"))
            Destroy(gameObject);
    }

    void Destroy()
    {
        Destroy(gameObject);
    }
}
