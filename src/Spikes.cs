/*
 * Applies one point of spike damage to any AnimatedCharacter that enters this trigger.
 */
using UnityEngine;

public class Spikes : MonoBehaviour {
    private void OnTriggerEnter2D(Collider2D other)
    {
        var animatedCharacter = other.gameObject.GetComponent<AnimatedCharacter>();
        if (animatedCharacter != null)
        {
            animatedCharacter.Hit(1, DamageSource.SPIKES);
        }
    }
}
