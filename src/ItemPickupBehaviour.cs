/*
 * Represents one dropped inventory item. Init must run after spawning to set the item's sprite and
 * start it spinning. After 0.7 seconds the pickup becomes active: a party character then receives
 * one unit of the item with floating text, and touching a stop-movement layer halts it, sets it
 * upright and stops its spin.
 */
using UnityEngine;

public class ItemPickupBehaviour : MonoBehaviour
{
    public LayerMask stopMovementLayerMask;
    private Rigidbody2D rigidbody2D;
    private bool isActive;
    private string relevantItem;

    private readonly float INACTIVE_PERIOD = 0.7f;
    private bool rotating;
    private readonly float SPIN_SPEED = 20;

    void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        Invoke("AllowPickup", INACTIVE_PERIOD);
    }

    public void Init(string relevantItem)
    {
        GetComponent<SpriteRenderer>().sprite = ItemManager.instance.FindItem(relevantItem).icon;
        this.relevantItem = relevantItem;
        rotating = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (isActive)
        {
            AnimatedCharacter character = other.gameObject.GetComponent<AnimatedCharacter>();
            
            // If character - pickup and start cool animation.
            if (character != null)
            {
                // The quantity is always one because the spawner creates a separate pickup for
                // each unit of a dropped stack.
                TextRiser.SpawnText(other.gameObject, "+ 1 " + ItemManager.instance.FindItem(relevantItem).displayName, 1.5f, 1.5f, Color.yellow, 0.2f, false, 0.1f, Camera.main);
                ItemManager.instance.GiftItem(relevantItem, 1);
                isActive = false;
                gameObject.SetActive(false);
            }

            // Otherwise - stop movement
            else if ((stopMovementLayerMask.value & (1 << other.gameObject.layer)) != 0)
            {
                rigidbody2D.velocity = Vector2.zero;
                rigidbody2D.isKinematic = true;
                rotating = false;
                gameObject.transform.rotation = Quaternion.identity;
            }
        }
    }

    void AllowPickup()
    {
        isActive = true;
    }
    
    void Update()
    {
        if (rotating)
        {
            // Turns SPIN_SPEED degrees per rendered frame, so the spin rate follows the frame
            // rate.
            gameObject.transform.Rotate(new Vector3(0, 0, SPIN_SPEED));
        }
    }
}
