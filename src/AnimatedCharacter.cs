/*
 * A party member that runs forward on its own, jumps, attacks enemies it touches, takes and heals
 * damage, dies and can be revived. Setup applies a Character's sprite data and builds the
 * snapshot, and Start then reads that snapshot, so Setup needs to run first. Each physics step
 * ComputeVelocity sets forward speed and handles queued and dampened jumps, while Movement places
 * the body, trailing the followed rigidbody when one is set. Damage and healing update
 * currentHealth and the HUD icon, and party passives can change incoming and outgoing damage. Kill
 * marks the character dead, then either ends the game or switches to another member.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telemetry;
using UnityEngine;

public class AnimatedCharacter : PhysicsObject, IHealthTarget
{
    private readonly int SPECIAL_ATTACK_FULL = 100;

    [Header("Character")]
    public Transform spriteAnchor;
    public SpriteRenderer sprite;
    public Animator characterAnimator;

    [Header("Movement")]
    public float maxSpeed;
    public float cappedMaxSpeed;
    public float jumpTakeOffSpeed;
    public float speedIncreaseRate;
    public float jumpSpeedDampening;

    [Header("Attacking")]
    public float invulnerabilityTime;
    public AttackModule attack;
    public AttackModule ultraAttack;
    public SpecialAttackModule specialAttack;
    public Collider2D attackCollider;
    public bool hitDuringAttack;
    

    public float attackTimer { get; protected set; }
    public bool attacking { get; protected set; }

    [Header("Audio")]
    public AudioEvent jumpAudio;
    public AudioEvent hitAudio;
    public AudioSource audioSource { get; private set; }
    [Header("Party positioning")]
    public Rigidbody2D following;
    public int partyPosition;

    [Header("Other")]
    public CharacterSnapshot snapshot;
    public CharacterHUDUI characterHudui;
    public GameObject healEffectPrefab;
    public ParticleSystem ultraChargeParticles;
    public ParticleSystem damageBoostParticles;
    public GameObject deadPrefab;
    public HealthBar healthBar;

    public PartyController party;
    
    /// <summary>
    /// Captured in Awake from the inspector value, so speed penalties and Reset can return to the
    /// starting speed.
    /// </summary>
    float initialMaxSpeed;
    bool jumping = false;
    bool jumpingPreviousFrame = false;
    bool invulnerable = false;
    public int currentHealth { get; private set; }
    public HealthState currentHealthState
    {
        get
        {
            if (currentHealth == 0)
            {
                return HealthState.DEAD;
            } else
            {
                // Health is split into healthStateSteps equal bands. With maxHealth 100 and 4
                // steps each band is 25, so currentHealth 30 gives (29 / 25) + 1 = 2.16, truncated
                // to 2, and 100 gives 4.96, truncated to 4. The Min keeps the result within
                // healthStateSteps.
                float widthOfHealthBarState = (float)snapshot.maxHealth / healthStateSteps;
                return (HealthState)(System.Math.Min(healthStateSteps, (int)(((currentHealth - 1) / widthOfHealthBarState) + 1)));
            }
        }
    }
    public int characterLevel { get; private set; }

    int specialAttackEnergy = 0;
    ComboManager comboManager;
    bool jumpWhenNextPossible;

    PassiveAbilityModule passiveAbility;
    /// <summary>
    /// Number of HealthState values less one. Only zero health maps to DEAD, so the remaining
    /// values divide the health bar.
    /// </summary>
    int healthStateSteps;

    public bool canDoubleJump;
    bool hasDoubleJumped;
    public CoinMagnet coinMagnet;

    GameObject permDeadBody;

    /// <summary>
    /// Cleared by Run and set by EnableForwardCollisions. While false, Movement checks collisions
    /// only for vertical moves.
    /// </summary>
    bool forwardCollisionsEnabled;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        initialMaxSpeed = maxSpeed;
        attackCollider.enabled = false;
        // Runs before Start, so the collider is off until an attack turns it on, and the step
        // count is ready before the first health state is read.
        healthStateSteps = System.Enum.GetValues(typeof(HealthState)).Length -1;
    }

    protected override void Start()
    {
        base.Start();

        comboManager = UnityEngine.Object.FindObjectOfType<ComboManager>();
        currentHealth = snapshot.maxHealth;
        characterHudui.UpdateHealthIcon(currentHealthState);

        (attackCollider as BoxCollider2D).size = snapshot.character.spriteInfo.attackSize;
        (attackCollider as BoxCollider2D).offset = snapshot.character.spriteInfo.attackOffset;

        if (attack != null)
        {
            // The attack module is cloned before Init, so each character's state lives in its own
            // copy and not in the shared asset. The passive and ultra modules below are handled
            // the same way.
            attack = UnityEngine.Object.Instantiate(attack);
            attack.Init(this);
        }

        if(snapshot.character.passiveAbilityModule != null)
        {
            passiveAbility =  Instantiate(snapshot.character.passiveAbilityModule);
            passiveAbility.Init(this);
        }

        characterLevel = 1;

        if (ultraAttack != null)
        {
            ultraAttack = UnityEngine.Object.Instantiate(ultraAttack);
            ultraAttack.Init(this);
        }
        healthBar.Setup(this, true);
    }

    public void Setup(Character character)
    {
        gameObject.name = character.shortCode;
        sprite.sprite = character.spriteInfo.sprite;
        characterAnimator.runtimeAnimatorController = character.spriteInfo.animator;
        characterAnimator.Rebind();
        spriteAnchor.SetLocalPositionY(character.spriteInfo.yOffset);
        sprite.flipX = character.spriteInfo.xFlip;

        snapshot = new CharacterSnapshot(character);

        // A character already dead in CharacterManager starts inactive and leaves a permanent body
        // in place of its live object.
        if (!CharacterManager.instance.GetIsAlive(character.shortCode))
        {
            gameObject.SetActive(false);
            SpawnDeadCharacter(true);
        }
    }

    public void Attack()
    {
        attack.Attack(this);

        // Passed true, the same argument used in Hit and GetAttackDamage. Kill and campfire
        // arrival pass false.
        PartyController.instance.GetPartyPassives(true).ForEach(x =>
        {
            x.OnAttack();
        });
    }

    public void Stomp()
    {
        // A stomp on any member is forwarded to the active one. Only the active character, when
        // airborne and above y 0, gets a fixed downward speed of 5.
        if(PartyController.instance.ActiveCharacter != this)
        {
            PartyController.instance.ActiveCharacter.Stomp();
        } else
        {
            if (!grounded)
            {
                if (transform.position.y > 0) velocity.y = -5f;
            }
        }
    }

    public void DoUltraAttack()
    {
        ultraAttack.Attack(this);
    }

    public void Run()
    {
        forwardCollisionsEnabled = false;
        characterAnimator.SetBool("running", true);
        spriteAnchor.GetComponent<UnityEngine.Animator>().SetBool("canhover", true);
    }

    public void Idle()
    {
        characterAnimator.SetBool("running", false);
        spriteAnchor.GetComponent<UnityEngine.Animator>().SetBool("canhover", false);
    }

    public void UpdateAttackTimer(float newValue)
    {
        attackTimer = newValue;
    }

    public void ToggleAttacking(bool isAttacking)
    {
        attacking = isAttacking;

        // A miss is reported only when an attack ends without hitting an enemy and the ultra
        // charge is not positive. The miss text is parented to the character so it moves with it,
        // and the combo is reset.
        if (!isAttacking && UnityEngine.Object.FindObjectOfType<UltraManager>().ultraCharge <= 0 && !hitDuringAttack)
        {
            GameObject missEffect = TrashMan.Spawn("MissText", transform.position + (Vector3)(attackCollider.offset), new Quaternion() );
            missEffect.transform.SetParent(transform);
            comboManager.ResetTotalCombo();
        }
        // Cleared on every call, so each attack begins with no hit recorded.
        hitDuringAttack = false;
    }

    protected override void ComputeVelocity()
    {

        // Carries out a jump queued by JumpWhenPossible or JumpSoon as soon as CanJump allows it.
        if (jumpWhenNextPossible && CanJump())
        {
            jumpWhenNextPossible = false;
            Jump();
        }

        // Halves any upward speed once after a jump, so the rise gets shorter.
        if (jumpingPreviousFrame)
        {
            DampenJump();
        }

        // Below y -0.1 the character is not shown as jumping even when it is not grounded.
        bool inAir = !grounded && transform.position.y > -0.1f;
        characterAnimator.SetBool("jumping", inAir);
        
        if(SessionManager.instance.playerInputManager.movementEnabled)
        {
            targetVelocity = Vector2.right * maxSpeed;
        }

    }

    protected override void Movement(Vector2 move, bool yMovement)
    {
        float distance = move.magnitude;

        if (distance > minMoveDistance)
        {
            // Collision distance is worked out only for vertical moves, or for horizontal ones
            // once forward collisions are enabled. Otherwise the full move is applied.
            if (yMovement || forwardCollisionsEnabled) 
            {
                distance = DetermineCollisionDistance(move, yMovement, distance);
            }
        }

        Vector2 targetPos = (Vector2)transform.position + (move.normalized * distance);

        if (following != null)
        {
            // A follower's x is pinned 0.5 behind the followed body, whatever the horizontal move
            // was. This keeps the party lined up.
            targetPos.x = following.position.x - 0.5f;
        }

        transform.position = targetPos;
    }

    void SlowDownStart()
    {
        Time.timeScale = 0.5f;
        // Physics runs at 0.02 seconds of real time at normal speed. Scaling fixedDeltaTime with
        // timeScale keeps that step rate during the slowdown.
        Time.fixedDeltaTime = .02f * Time.timeScale;
    }

    void SlowDownEnd()
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = .02f;
    }

    protected override void Update()
    {
        base.Update();

        if (SessionManager.instance.playerInputManager.movementEnabled)
        {
            // Speed grows linearly while movement is enabled and stops at cappedMaxSpeed. For
            // example, at rate 0.5 speed rises by 5 after 10 seconds.
            maxSpeed += speedIncreaseRate * Time.deltaTime;
            maxSpeed = Mathf.Min(maxSpeed, cappedMaxSpeed);
            attack.OnUpdate(this);
            ultraAttack.OnUpdate(this);

            if(passiveAbility != null)
            {
                passiveAbility.OnUpdate();
            }
         }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Landing, or being at or below y 0, restores the double jump.
        if(grounded || transform.position.y <= 0)
        {
            hasDoubleJumped = false;
        }
    }

    public bool Jump()
    {
        if (CanJump())
        {
            DoJump();

            return true;
        }

        return false;
    }

    public void JumpSoon() // jump at the next valid opportunity
    {
        if (CanJump())
        {
            // The jump happens at once if allowed and is staggered by party slot. Slot 0 jumps at
            // once and slot 2 after 0.2 seconds, so followers jump in sequence.
            Invoke("DoJump", 0.1f * partyPosition);
        }
        else
        {
            jumpWhenNextPossible = true;
        }
    }

    public void JumpWhenPossible()
    {
        jumpWhenNextPossible = true;
    }

    private void DoJump()
    {
        // A jump started while airborne above y 0 uses up the double jump.
        if (!grounded)
        {
            if (transform.position.y > 0)
            {
                hasDoubleJumped = true;
            }
        }
        
        // Each jump costs jumpSpeedDampening of forward speed, but never drops below the starting
        // speed.
        maxSpeed = Mathf.Max(initialMaxSpeed, maxSpeed - jumpSpeedDampening);
        jumpAudio.Play(audioSource);
        jumpingPreviousFrame = true;
        velocity.y = jumpTakeOffSpeed;
    }

    void DampenJump()
    {
        jumpingPreviousFrame = false;

        if (velocity.y > 0)
        {
            velocity.y = velocity.y * 0.5f;
        }
    }

    bool CanJump()
    {
        if (!SessionManager.instance.playerInputManager.movementEnabled) return false;

        if(grounded || transform.position.y <= 0) //allow jump when character is on the ground or when they are in the river (close to the ground)
        {
            return true; 
        }

        // In the air, one extra jump is allowed when canDoubleJump is set. FixedUpdate restores it
        // after landing.
        if (canDoubleJump)
        {
            if (!hasDoubleJumped)
            {               
                return true;
            }                
        }

        return false;        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        EnemyController enemy = other.gameObject.GetComponent<EnemyController>();

        if (!enemy) return;

        // Contact during an attack damages the enemy, records the hit so ToggleAttacking reports
        // no miss, and adds to the combo. Any other contact hurts this character and pushes the
        // enemy back.
        if (attacking)
        {
            enemy.Hit(GetAttackDamage(enemy.enemyDetail), false);
            hitDuringAttack = true;
            comboManager.IncreaseCombo();
        } else
        {
            Hit(enemy.DamageBasedOnDifficulty(), DamageSource.MELEE);
            enemy.BounceBack();
        }
    }

    public void Hit(int damage, DamageSource source = DamageSource.MELEE)
    {
        // Damage is ignored while attacking or invulnerable, for any member other than the one in
        // slot 0, and once health is zero.
        if (attacking || invulnerable || partyPosition != 0 || currentHealth == 0) return;
        
        int damageReceived = damage;

        switch (source)
        {
            case DamageSource.SPIKES:
                // Spike damage takes one health band, rounded up. With maxHealth 100 and 3 steps
                // the band is 33.33, giving 34, so one spike hit always drops at least one band.
                float widthOfHealthBarState = (float)snapshot.maxHealth / healthStateSteps;
                damageReceived = (int)widthOfHealthBarState;
                if (widthOfHealthBarState - damageReceived > 0)
                {
                    damageReceived++;
                }
                break;
        }

        bool successfulHit = true;

        PartyController.instance.GetPartyPassives(true).ForEach(x =>
        {
            // Each passive may cancel the hit through successfulHit, or change the damage amount,
            // by reference.
            x.OnTakeDamage(source, ref successfulHit, ref damageReceived);
        });

        // The combo reset, sound, speed reset and party damage flag happen only when some damage
        // gets through after the passives.
        if (damageReceived > 0)
        {
            comboManager.ResetTotalCombo();
            hitAudio.Play(audioSource);
            maxSpeed = initialMaxSpeed;
            party.ToggleDamageTaken(true);
        }

        // Health is clamped at zero, so overkill damage never leaves it negative.
        currentHealth = System.Math.Max(0, currentHealth - damageReceived);
        characterHudui.UpdateHealthIcon(currentHealthState);

        if (currentHealth == 0)
        {
            Kill();
        } else if (successfulHit)
        {
            // A surviving hit slows time for 0.2 seconds and starts a flashing invulnerability
            // period.
            SlowDownStart();
            Invoke("SlowDownEnd", 0.2f);
            TriggerInvulnerability(true);
        }
    }

    public int GetAttackDamage(EnemyData target)
    {
        int damageToDeal = snapshot.damage;

        // Each passive receives the previous one's result, so their changes chain in list order.
        PartyController.instance.GetPartyPassives(true).ForEach(x =>
        {
            damageToDeal = x.OnDealDamage(target, damageToDeal);
        });

        return damageToDeal;
    }     

    public int Heal(int percentage)
    {
    	// The percentage is taken of maxHealth and then capped at the missing health. With
    	// maxHealth 90 and 30% the heal is 27, but with only 10 missing it is 10. The amount
    	// actually healed is returned.
    	int healAmount = (int)(percentage * (snapshot.maxHealth / 100f));
        healAmount = System.Math.Min(healAmount, snapshot.maxHealth - currentHealth);
        currentHealth = System.Math.Min(snapshot.maxHealth, currentHealth + healAmount);
        characterHudui.UpdateHealthIcon(currentHealthState);
		return healAmount;
    }

    public void Kill()
    {
        CharacterManager.instance.SetIsAlive(snapshot.character.shortCode, false);

        bool allDead = false;

        // This character is already marked dead, so the count includes it. The game is over when
        // every active member is counted dead.
        if (PartyController.instance.GetActiveParty().Count == CharacterManager.instance.GetNumberOfDeadCharacters())
        {
            allDead = true;
        }

        gameObject.SetActive(false);
        SpawnDeadCharacter(false);
        UIManager.instance.gameHudui.DisplayFeedbackMessage(snapshot.character.displayName + "\ndied!", GameHUDUI.FeedbackIconType.DEATH, true);
        SlowDownStart();
        Invoke("SlowDownEnd", 2f);
        UIManager.instance.gameHudui.GiveFeedbackFlash(new Color(1, 0, 0, 0), new Color(1, 0, 0, 0.5f), 6f);

        if (allDead)
        {
            SessionManager.instance.GameOver();
        }
        else
        {
            PartyController.instance.Switch();
            // The newly active member gets invulnerability without the flashing, so it is not hit
            // straight after the switch.
            PartyController.instance.ActiveCharacter.TriggerInvulnerability(false);

            PartyController.instance.GetPartyPassives(false).ForEach(x =>
            {
                x.OnCharacterDied(this);
            });
        }
    }   

    public void TriggerInvulnerability(bool showVisuals)
    {
        // No invulnerability is started for a dead character.
        if(currentHealthState != HealthState.DEAD) StartCoroutine( DoInvulnerability(showVisuals) );
    }
    IEnumerator DoInvulnerability(bool showVisuals)
    {
        invulnerable = true;
        float timer = 0;

        // Each pass hides and then shows the sprite for 0.05 seconds each and adds 0.1. The
        // duration is invulnerabilityTime rounded up to 0.1 steps. WaitForSeconds uses scaled
        // time, so the period lasts longer in real time during a slowdown.
        while (timer < invulnerabilityTime)
        {
            if (showVisuals)
            {
                sprite.enabled = false;
                healthBar.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(0.05f);

            if (showVisuals)
            {
                sprite.enabled = true;
                healthBar.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(0.05f);

            timer += 0.1f;
        }

        invulnerable = false;
    }

    public void ToggleInvulnerability(bool active)
    {
        invulnerable = active;
    }

    void SpawnDeadCharacter(bool permanent)
    {
        // Only one permanent body is kept per character. A repeated permanent request is ignored.
        if (permanent && permDeadBody != null) return;

        GameObject spawnedObj = Instantiate(deadPrefab);
        SpriteRenderer spriteRenderer = spawnedObj.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = snapshot.character.spriteInfo.deadSprite;
        float charOffset = partyPosition;
        // The body is placed 1 + partyPosition ahead of the character, just above the default
        // terrain height.
        spawnedObj.transform.position = new Vector3(gameObject.transform.position.x + 1 + charOffset, SessionManager.instance.terrainController.DEFAULT_TERRAIN_HEIGHT + 0.5f, gameObject.transform.position.z);

        if (!permanent)
        {
            GameObject child = spawnedObj.transform.GetChild(0).gameObject;
            child.GetComponent<Collider2D>().enabled = true;
            child.GetComponent<Rigidbody2D>().gravityScale = 1;
            // A temporary body gets physics and an impulse of (3.5, 7), which throws it up and
            // forward. It is removed after 10 seconds.
            child.GetComponent<Rigidbody2D>().AddForce((new Vector3(0.5f, 1f) * 7f), ForceMode2D.Impulse);
        }

        if (!permanent)
        {
            Destroy(spawnedObj, 10f);
        } else
        {
            permDeadBody = spawnedObj;
        }
    }

    public void UpdateDeadBodyPosition()
    {
        if (permDeadBody != null)
        {
            float charOffset = partyPosition;
            // This keeps the permanent body beside the character at an x offset of partyPosition,
            // without the extra 1 used when it was spawned.
            permDeadBody.transform.position = new Vector3(gameObject.transform.position.x + charOffset, SessionManager.instance.terrainController.DEFAULT_TERRAIN_HEIGHT + 0.5f, gameObject.transform.position.z);
        }
    }

    public void Revive()
    {
        if(permDeadBody != null)
        {
            Destroy(permDeadBody);
            permDeadBody = null;
        }

        gameObject.SetActive(true);
        // Reactivating before Reset means the restored health and speed apply to a live object.
        Reset();
    }

    public void Reset()
    {
        maxSpeed = initialMaxSpeed;
        velocity = Vector2.zero;
        currentHealth = snapshot.maxHealth;
        characterHudui.UpdateHealthIcon(currentHealthState);
    }

    public float GetCharacterForwardSpeed()
    {
        // A dead character reports no forward speed, even if velocity has not been cleared.
        if(currentHealthState == HealthState.DEAD)
        {
            return 0;
        }

        return velocity.x;
    }

    public void DestroyCharacter()
    {
        Destroy(permDeadBody);
        Destroy(gameObject);
    }

    public void EnableForwardCollisions()
    {
        forwardCollisionsEnabled = true;
    }

    public PassiveAbilityModule GetPassive()
    {
        return passiveAbility;
    }

    public float GetCurrentHealth()
    {
        return currentHealth;
    }

    public float GetMaxHealth()
    {
        return snapshot.maxHealth;
    }
}
