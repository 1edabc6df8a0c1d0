/*
 * Reacts to a party character touching a chest. An attacking character breaks it open, which turns
 * it into pickups spawned at its position. Any other touch freezes the chest in place and hides it
 * three seconds later.
 */
using UnityEngine;

public class ChestPickupBehaviour : MonoBehaviour
{
    public int totalSpawnedItems;
    private bool rotating;
    private readonly float SPIN_SPEED = 20;

    void OnTriggerEnter2D(Collider2D other)
    {
        AnimatedCharacter character = other.gameObject.GetComponent<AnimatedCharacter>();
        if (character != null)
        {
            // If attacking - hit and spawn pickups
            if (character.attacking)
            {
                character.hitDuringAttack = true;
                gameObject.SetActive(false);
                SessionManager.instance.pickupSpawner.SpawnPickupsFromChest(totalSpawnedItems, gameObject.transform);
            }

            // If not attacking - turn off collider and remove after short time.
            else
            {
                // Disabling the collider stops further triggers, and zero gravity and velocity keep
                // the chest where it is until the delayed hide runs.
                GetComponent<Collider2D>().enabled = false;
                GetComponent<Rigidbody2D>().gravityScale = 0;
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                Invoke("DestroyChest", 3);
            }
        }
    }

    void DestroyChest()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (rotating)
        {
            gameObject.transform.Rotate(new Vector3(0, 0, SPIN_SPEED));
        }
    }
}
