/*
 * Animates a flung enemy body part: ResetBodyPart sets its sprite and launches it up and to the
 * right with a random impulse and spin, then Update shows it solid for 0.3 seconds before
 * flickering it every 0.05 seconds until it is despawned.
 */
using UnityEngine;


public class EnemyBodyPart : MonoBehaviour {
    private float spinSpeed;
    private float blinkTimer;

    public SpriteRenderer spriteRenderer;
    public Rigidbody2D rigidbody2D;

    public enum State {
        BLINK_DELAY,
        BLINKING,
    }
    private State currentState;

    private readonly float blinkRate = 0.05f;
    private readonly float blinkDelay = 0.3f; //!< Seconds to display at full opacity

    void Update() {
        blinkTimer -= Time.deltaTime;

        if (currentState == State.BLINK_DELAY) {
            if (blinkTimer < 0) {
                currentState = State.BLINKING;
                blinkTimer = blinkRate;
            }
        } else {
            if (blinkTimer < 0) {
                blinkTimer = blinkRate;

                spriteRenderer.enabled = !spriteRenderer.enabled;
            }
        }
    }

    public void ResetBodyPart(Sprite sprite) {
        spriteRenderer.sprite = sprite;

        // Zeroing the velocity first makes a reused part's launch independent of any motion it had
        // before.
        rigidbody2D.velocity = Vector2.zero;

        // Integer Random.Range excludes its maximum, so the angle is 20 to 44 degrees and the
        // impulse is 8 or 9.
        float angle = Mathf.Deg2Rad * Random.Range(20, 45);
        rigidbody2D.AddForce(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * Random.Range(8, 10), ForceMode2D.Impulse);
        // Negative torque spins the part clockwise.
        rigidbody2D.AddTorque(Random.Range(-10f, -5f));

        // Start blink loop.
        currentState = State.BLINK_DELAY;
        blinkTimer = blinkDelay;

        // Clean up if missed.
        TrashMan.DespawnAfterDelay(gameObject, 1.5f);
    }
}
