/*
 * Drives a single coin from spawn to collection. For its first 0.7 seconds it ignores all
 * triggers. After that, a party character collects it, and touching a stop-movement layer freezes
 * it where it lies. Collecting credits the amount to session, score and quest progress at once,
 * then FixedUpdate flies the coin toward the on-screen coin counter and hides it on arrival.
 */
using UnityEngine;

public class CoinPickupBehaviour : MonoBehaviour
{
    public LayerMask stopMovementLayerMask;
    public float moveToHUDSpeed;
    public float moveToHUDMagnitude;
    public float moveToHUDFrequency;
    public AudioEvent pickupSound;
    
    private Rigidbody2D rigidbody2D;
    private bool isActive;
    public int amount = 1;
    private readonly float INACTIVE_PERIOD = 0.7f;

    private AudioSource audioSource;
    private static readonly float SIN_PHASE_OFFSET_MIN = -1f;
    private static readonly float SIN_PHASE_OFFSET_MAX = 1f;
    
    private bool moveToHUD;
    private float moveToHUDProgress;
    private Vector2 moveToHUDStartPos;
    private Vector2 moveToHUDDestinationPos;
    private float moveToHUDCurrentMagnitude;
    private float moveToHUDPhaseOffset;
    private Vector2 moveToHUDTargetScreenPos;

    void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<AudioSource>();
        Invoke("AllowPickup", INACTIVE_PERIOD);
        moveToHUDPhaseOffset = Random.Range(SIN_PHASE_OFFSET_MIN, SIN_PHASE_OFFSET_MAX);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (isActive)
        {
            AnimatedCharacter character = other.gameObject.GetComponent<AnimatedCharacter>();
            
            // If character - pickup and start cool animation.
            if (character != null)
            {
                Pickup();
            }

            // Otherwise - stop movement
            else if ((stopMovementLayerMask.value & (1 << other.gameObject.layer)) != 0)
            {
                // The layer check is a bit test: a collider on layer 8 tests bit 1 << 8 = 256,
                // which is set only when the mask includes layer 8.
                rigidbody2D.velocity = Vector2.zero;
                rigidbody2D.isKinematic = true;
            }
        }
    }

    /// <summary>
    /// Pickup is public and does not check isActive, so a direct call credits the coin even during
    /// the inactive period. Clearing isActive stops later triggers from crediting it twice, and a
    /// coin already flying to the counter (such as one a magnet reaches late) is not credited again.
    /// </summary>
    public void Pickup()
    {
        if (moveToHUD) return;

        SessionManager.instance.IncreaseCoinsEarned(amount);
        
        moveToHUD = true;
        isActive = false;
        
        moveToHUDStartPos = gameObject.transform.position;

        RectTransform hudAnchor = UIManager.instance.gameHudui.coinAnchor;
        moveToHUDTargetScreenPos = new Vector2(hudAnchor.transform.position.x, hudAnchor.transform.position.y);
        moveToHUDDestinationPos = Camera.main.ScreenToWorldPoint(moveToHUDTargetScreenPos);
        ScoreManager.instance.AddCoinCollected(amount);
        
        QuestManager.instance.RequestUpdateProgress(QuestDetail.QuestType.PICKUP_COINS, amount);
        
        pickupSound.Play(audioSource);
    }

    void AllowPickup()
    {
        isActive = true;
    }

    void FixedUpdate()
    {
        if (moveToHUD)
        {
            // Progress grows by moveToHUDSpeed per physics step. With a speed of 0.05 the coin
            // moves on 19 steps and is hidden on the twentieth, when progress reaches 1.0.
            moveToHUDProgress += moveToHUDSpeed;
            
            if (moveToHUDProgress < 0.99f)
            {
                // The target is converted again on every step because the camera scrolls, so the
                // counter's world position keeps changing while the start point stays fixed.
                moveToHUDDestinationPos = Camera.main.ScreenToWorldPoint(moveToHUDTargetScreenPos);
                transform.position = Vector2.Lerp(moveToHUDStartPos, moveToHUDDestinationPos, moveToHUDProgress);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
