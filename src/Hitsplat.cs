/*
 * Each time this pooled splat is enabled, it gets a random upward toss and spin. It then drifts
 * upward every frame at moveSpeed, and TrashMan despawns it after one second.
 */
using UnityEngine;

public class Hitsplat : MonoBehaviour
{
    public float moveSpeed;

    public void OnEnable()
    {
        GetComponent<Renderer>().sortingLayerName = "Foreground";

        Rigidbody2D rb = GetComponent<Rigidbody2D>();

        if (rb)
        {
            // Velocity is zeroed so a reused object does not keep motion from its last use.
            rb.velocity = Vector2.zero;
			rb.AddForce(new Vector2(Random.Range(-1.0f, 1.0f), 2f), ForceMode2D.Impulse);
            rb.angularVelocity = Random.Range(-30f, 30f);
            rb.AddForce(new Vector2(4, 1), ForceMode2D.Impulse);
        }

        TrashMan.DespawnAfterDelay(gameObject, 1f);
    }

    void Update()
    {
        transform.localPosition += Vector3.up * moveSpeed * Time.deltaTime;
    }
}
