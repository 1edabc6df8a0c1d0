/*
 * Drives one spawned enemy. Init reads its EnemyData, scales health from difficulty and starts
 * whatever behaviour the data selects. Each frame, Update dispatches on the movement type to one
 * of three behaviours: timed jumps, a loop of offset patrol points, or a timed state machine that
 * holds the enemy either at a distance from the active party character or beside it. Hit lowers
 * health, then either calls Death at zero or starts a flicker invulnerability window and a
 * knock-back. Death reports the kill to scoring, pickups, quests and the owning EnemySpawner.
 * Ranged enemies fire from a looping coroutine while the object is active.
 */
using System.Collections;
using UnityEngine;

public class EnemyController : MonoBehaviour, IHealthTarget
{
    /// <summary>
    /// Patrol knock-back speed in world units per second; over BOUNCE_DURATION of 0.4 s the enemy
    /// slides 6 × 0.4 = 2.4 units to the right.
    /// </summary>
    private const float BOUNCE_SPEED = 6.0f;
    /// <summary>
    /// Also used by RangeAttacker as the wait between the attack trigger and the shot for every
    /// sprite but one.
    /// </summary>
    private const float BOUNCE_DURATION = 0.4f;

    /// <summary>
    /// DoInvulnerability adds 0.1 to its timer per flicker cycle, so 0.2 gives two cycles.
    /// </summary>
    public float invulnerabilityTime = 0.2f;
    public GameObject hitParticles;
    public GameObject healthPrefab;
    public Vector2 healthBarOffset;
    /// <summary>
    /// Overwritten by Init; it scales both health and projectile damage, with 1 as the base level.
    /// </summary>
    public int difficulty;


    private bool isBouncing;
    private float bounceDuration;
    private Rigidbody2D rb2D;
    private SpriteRenderer renderer;
    private GameObject playerObject;
    /// <summary>
    /// Origin for the patrol offsets; the patrol knock-back shifts it along x so the whole patrol
    /// path moves with the enemy.
    /// </summary>
    private Vector2 spawnPosition;
    private Animator animator;
    private bool invulnerable;
    private EnemySpawner enemySpawner;
    private bool isDead;
    private HealthBar healthBar;
    private int maxHealth;
    /// <summary>
    /// Counts down to the next jump; it starts at zero, so a jumping enemy jumps on its first
    /// frame.
    /// </summary>
    private float timeSinceJumping;
    private int patrolCurrentPoint;
    /// <summary>
    /// Lerp factor along the segment from patrolStartPoint to patrolEndPoint.
    /// </summary>
    private float patrolProgress;
    private Vector2 patrolStartPoint;
    private Vector2 patrolEndPoint;
    private float withPlayerTransitionProgress;
    /// <summary>
    /// Start and end of a with-player transition, both as x offsets from the active character.
    /// </summary>
    private float withPlayerStartPoint;
    private float withPlayerEndPoint;
    /// <summary>
    /// Until Init sets it, this holds the enum default TRANSITIONING_OUT_OF_REACH, so bosses
    /// without WITH_PLAYER movement never match the checks in Hit.
    /// </summary>
    private WithPlayerState currentWithPlayerState;

    /// <summary>
    /// Seconds left before the resting with-player state flips; ResetWithPlayerTimer refills it
    /// with 5 to 10 s.
    /// </summary>
    public float withPlayerChargeTimer;

    public EnemyData enemyDetail { get; private set; }
    public int currentHealth { get; private set; }

    /// <summary>
    /// Must run before the first Update, which reads enemyDetail and uses the components fetched
    /// here. The spawn position comes from the current transform, so the caller must place the
    /// enemy first.
    /// </summary>
    public void Init(EnemySpawner enemySpawner, GameObject playerObject, EnemyData enemyDetail, int difficulty)
    {
        this.enemyDetail = enemyDetail;
        this.playerObject = playerObject;
        this.enemySpawner = enemySpawner;
        rb2D = GetComponent<Rigidbody2D>();
        renderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        this.difficulty = difficulty;
        this.spawnPosition = gameObject.transform.position;

        // Health is fixed at spawn, and the boss HUD is filled at once so it starts full.
        maxHealth = HealthBasedOnDifficulty();
        currentHealth = maxHealth;
        if (enemyDetail.isBoss) FindObjectOfType<BossHUDUI>().UpdateHealthBar(currentHealth, maxHealth);

        if (enemyDetail.enemyMovementType == EnemyMovementType.PATROL)
        {
            // Starts on a random patrol point; the indexing needs patrolPoints to hold at least
            // one offset.
            patrolCurrentPoint = Random.Range(0, enemyDetail.patrolPoints.Length);
            UpdateNextPatrolPoints();
        }

        if (enemyDetail.attackType == EnemyAttackType.RANGED)
        {
            // Started by name so it can be stopped by name; the loop runs until the object is
            // deactivated or destroyed.
            StartCoroutine("RangeAttacker");
        }

        if(enemyDetail.enemyMovementType == EnemyMovementType.WITH_PLAYER)
        {
            // Begins at a distance with a fresh timer; kinematic so physics does not fight the
            // position Update writes directly.
            currentWithPlayerState = WithPlayerState.OUT_OF_REACH;
            ResetWithPlayerTimer();
            animator.SetBool("running", true);
            rb2D.isKinematic = true;
        }

        // Parented to the enemy so the bar follows it and goes with it when it is destroyed;
        // healthBarOffset is a local offset.
        GameObject newHealthBar = GameObject.Instantiate(healthPrefab);
        newHealthBar.transform.SetParent(gameObject.transform);
        newHealthBar.transform.localPosition = new Vector3(healthBarOffset.x, healthBarOffset.y);
        healthBar = newHealthBar.GetComponent<HealthBar>();
        healthBar.Setup(this, enemyDetail.isBoss);
    }

    /// <summary>
    /// Only velocity and the active flag are restored; health, isDead and movement state keep their
    /// values.
    /// </summary>
    public void Reset()
    {
        rb2D.velocity = Vector2.zero;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Ignored once dead, and during the invulnerability window unless ignoreInvulnerability is
    /// set. Health is clamped at zero, so 15 damage against 10 health leaves 0 and calls Death; any
    /// smaller hit flickers and knocks back instead.
    /// </summary>
    public void Hit(int damage, bool ignoreInvulnerability)
    {
        if (isDead)
        {
            return;
        }

        if (!ignoreInvulnerability && invulnerable)
        {
            return;
        }

        currentHealth = Mathf.Max(0, currentHealth - damage);
        if (enemyDetail.isBoss) FindObjectOfType<BossHUDUI>().UpdateHealthBar(currentHealth, maxHealth);

        if (currentHealth <= 0)
        {
            // Ends any running flicker before the enemy dies.
            StopCoroutine("DoInvulnerability");
            Death();
        }
        else
        {
            // A boss that is beside the player or moving in is sent back out of reach by each
            // non-fatal hit, which starts a new transition of about one second.
            if(enemyDetail.isBoss)
            {
                if (currentWithPlayerState == WithPlayerState.WITH_PLAYER ||
                    currentWithPlayerState == WithPlayerState.TRANSITIONING_WITH_PLAYER)
                {
                    WalkingWithPlayerForceSwitch(WithPlayerState.TRANSITIONING_OUT_OF_REACH);
                }
            }
            StartCoroutine("DoInvulnerability");
            BounceBack();
        }
    }


    /// <summary>
    /// Each cycle hides the sprite for 0.05 s, shows it for 0.05 s and adds 0.1 to the timer; with
    /// 0.2 the loop runs twice and ends with the renderer enabled.
    /// </summary>
    private IEnumerator DoInvulnerability()
    {
        invulnerable = true;

        float timer = 0;

        while (timer < invulnerabilityTime)
        {
            renderer.enabled = false;
            yield return new WaitForSeconds(0.05f);
            renderer.enabled = true;
            yield return new WaitForSeconds(0.05f);

            timer += 0.1f;
        }

        invulnerable = false;
    }

    /// <summary>
    /// The guard stops a second hit or the fall check in Update from counting one kill twice. Body
    /// parts spawn before deactivation so they take the current position, and deactivating also
    /// stops Update and the coroutines.
    /// </summary>
    private void Death()
    {
        if (isDead) { return; }

        isDead = true;
        SpawnBodyParts();
        gameObject.SetActive(false);
        // The kill is scored with the combo total plus one.
        ScoreManager.instance.AddEnemyKill(FindObjectOfType<ComboManager>().TotalCombo + 1);
        
        TextRiser.SpawnText(playerObject, "+ " + ScoreManager.instance.enemiesKilledModifier + " points", 1.5f, 1.5f, Color.green, 0.2f, false, 0.1f, Camera.main);

        SessionManager.instance.pickupSpawner.SpawnPickupsFromEnemy(enemyDetail, difficulty, gameObject.transform);

        QuestManager.instance.RequestUpdateProgressEnemy(1, enemyDetail.enemyType); //Register to quest manager that an enemy was killed

        enemySpawner.RecordEnemyKill(enemyDetail.shortCode);

        if(enemyDetail.isBoss)
        {
            // Lets the spawner decide whether all of the run's bosses are done.
            enemySpawner.TagKilledBoss(true);
        }
    }

    /// <summary>
    /// Spawns one pooled body part for each sprite in the prefab info, each reset to show its
    /// sprite, and a hit effect that despawns after 3 seconds.
    /// </summary>
    private void SpawnBodyParts()
    {
        foreach (Sprite spr in enemyDetail.enemyPrefabInfo.bodyParts)
        {
            GameObject part = TrashMan.Spawn("BodyPart", gameObject.transform.position, new Quaternion());
            EnemyBodyPart bodyPart = part.GetComponent<EnemyBodyPart>();
            bodyPart.ResetBodyPart(spr);
        }

        GameObject hit = TrashMan.Spawn("HitParticles", gameObject.transform.position, new Quaternion());
        TrashMan.DespawnAfterDelay(hit, 3);
    }

    /// <summary>
    /// Bosses never move when hit. Patrolling enemies slide by hand in UpdatePatrolPosition, and
    /// all others take an impulse of (4, 1). With-player enemies also get a fresh charge timer one
    /// second later.
    /// </summary>
    public void BounceBack()
    {
        if (enemyDetail.isBoss) { return; }

        if (enemyDetail.enemyMovementType == EnemyMovementType.PATROL)
        {
            bounceDuration = BOUNCE_DURATION;

            isBouncing = true;
        }
        else
        {
            rb2D.AddForce(new Vector2(4, 1), ForceMode2D.Impulse);
        }

        if(enemyDetail.enemyMovementType == EnemyMovementType.WITH_PLAYER)
        {
            Invoke("ResetWithPlayerTimer", 1.0f);
        }        
    }

    private void ResetWithPlayerTimer()
    {
        withPlayerChargeTimer = Random.Range(5.0f, 10.0f);

    }

    /// <summary>
    /// STATIC enemies do nothing here. Any enemy that falls below y = -10 dies, and that fall
    /// counts as a kill.
    /// </summary>
    private void Update()
    {
        switch (enemyDetail.enemyMovementType)
        {
            case EnemyMovementType.STATIC: break;
            case EnemyMovementType.JUMPING: UpdateJumping(); break;
            case EnemyMovementType.PATROL: UpdatePatrolPosition(); break;
            case EnemyMovementType.WITH_PLAYER: UpdateWithPlayerPosition(); break;
        }
        if(this.transform.position.y < -10)
        {
            Death();
        }
    }

    private void UpdateJumping()
    {
        if(timeSinceJumping <= 0.0f)
        {
            Jump();
            // The next wait is drawn again from jumpTime after every jump.
            timeSinceJumping = enemyDetail.jumpTime.RandomValue();
        }
        else
        {
            timeSinceJumping -= Time.deltaTime;
        }
    }
    /// <summary>
    /// While bouncing, patrol is paused and both position and spawnPosition move right. When the
    /// bounce ends, the segment is rebuilt from the shifted origin and patrolProgress carries on
    /// from where it stopped.
    /// </summary>
    private void UpdatePatrolPosition()
    {
        if (isBouncing)
        {
            if(bounceDuration > 0f)
            {
                bounceDuration -= Time.deltaTime;

                gameObject.transform.position = new Vector3(gameObject.transform.position.x + (Time.deltaTime * BOUNCE_SPEED), gameObject.transform.position.y, gameObject.transform.position.z);
                this.spawnPosition.x += Time.deltaTime * BOUNCE_SPEED;
            }
            else
            {
                UpdateNextPatrolPoints();
                isBouncing = false;
            }
        }
        else
        {
            // patrolMoveSpeed is in segments per second, so at 0.5 a segment takes about 2 s. At
            // 0.99 the enemy moves on without snapping to the exact end point, and the index wraps
            // after the last point.
            patrolProgress += enemyDetail.patrolMoveSpeed * Time.deltaTime;

            if (patrolProgress < 0.99f)
            {
                gameObject.transform.position = Vector2.Lerp(patrolStartPoint, patrolEndPoint, patrolProgress);
            }
            else
            {
                patrolProgress = 0;
                ++patrolCurrentPoint;

                if (patrolCurrentPoint >= enemyDetail.patrolPoints.Length)
                {
                    patrolCurrentPoint = 0;
                }

                UpdateNextPatrolPoints();
            }
        }
    }

    /// <summary>
    /// Builds a closed loop: with three points the segments are 0→1, 1→2 and 2→0.
    /// </summary>
    private void UpdateNextPatrolPoints()
    {
        if (patrolCurrentPoint < enemyDetail.patrolPoints.Length - 1)
        {
            patrolStartPoint = spawnPosition + enemyDetail.patrolPoints[patrolCurrentPoint];
            patrolEndPoint = spawnPosition + enemyDetail.patrolPoints[patrolCurrentPoint + 1];
        }
        else
        {
            patrolStartPoint = spawnPosition + enemyDetail.patrolPoints[patrolCurrentPoint];
            patrolEndPoint = spawnPosition + enemyDetail.patrolPoints[0];
        }
    }

    /// <summary>
    /// Every position is rebuilt from the active character's current x, so the enemy tracks the
    /// player in all states; y is walkWithYPosOffset as an absolute value, not relative to the
    /// player.
    /// </summary>
    private void UpdateWithPlayerPosition()
    {
        if (currentWithPlayerState == WithPlayerState.OUT_OF_REACH ||
            currentWithPlayerState == WithPlayerState.WITH_PLAYER)
        {
            //keep it with player OR staying out of reach while timer is not up
            if (withPlayerChargeTimer > 0.0f)
            {
                withPlayerChargeTimer -= Time.deltaTime;
                if (currentWithPlayerState == WithPlayerState.OUT_OF_REACH)
                {
                    gameObject.transform.position = new Vector2(PartyController.instance.ActiveCharacter.transform.position.x + enemyDetail.movementDistance, enemyDetail.walkWithYPosOffset);
                }
                else
                {
                    gameObject.transform.position = new Vector2(PartyController.instance.ActiveCharacter.transform.position.x + 1.0f, enemyDetail.walkWithYPosOffset);
                }
            }
            else
            {
                // The timer has run out, so a transition toward the opposite state begins. With a
                // movementDistance of 6, the enemy moves between +6 and +1 from the character.
                switch (currentWithPlayerState)
                {
                    //out of reach to with player: Start transition
                    case WithPlayerState.OUT_OF_REACH:
                        currentWithPlayerState = WithPlayerState.TRANSITIONING_WITH_PLAYER;
                        withPlayerStartPoint = enemyDetail.movementDistance;
                        withPlayerEndPoint = 1.0f;
                        
                        break;
                    case WithPlayerState.WITH_PLAYER:
                        currentWithPlayerState = WithPlayerState.TRANSITIONING_OUT_OF_REACH;
                        withPlayerStartPoint = 1.0f;
                        withPlayerEndPoint = enemyDetail.movementDistance;
                        break;

                }
                withPlayerTransitionProgress = 0;
            }
        }
        else
        {
            //Count up for transition progress
            withPlayerTransitionProgress += Time.deltaTime;
            //check if in transition
            if (withPlayerTransitionProgress < 0.99f)
            {
                Vector2 xOffsetStartPoint = new Vector2(PartyController.instance.ActiveCharacter.transform.position.x + withPlayerStartPoint, enemyDetail.walkWithYPosOffset);
                Vector2 xOffsetEndPoint = new Vector2(PartyController.instance.ActiveCharacter.transform.position.x + withPlayerEndPoint, enemyDetail.walkWithYPosOffset);
                gameObject.transform.position = Vector2.Lerp(xOffsetStartPoint, xOffsetEndPoint, withPlayerTransitionProgress);
            }
            //End of transition. Resolve pending transition statements
            else
            {
                // Only the two transitioning states reach this branch, so each settles into its
                // matching resting state.
                switch (currentWithPlayerState)
                {
                    case WithPlayerState.TRANSITIONING_OUT_OF_REACH:
                        currentWithPlayerState = WithPlayerState.OUT_OF_REACH;
                        break;
                    case WithPlayerState.TRANSITIONING_WITH_PLAYER:
                        currentWithPlayerState = WithPlayerState.WITH_PLAYER;
                        break;
                }
                //current state should be on with player or we out of reach, then reset timer
                ResetWithPlayerTimer();
            }
        }
    }

    /// <summary>
    /// Starts a transition at once, whatever the timer shows, with the same offsets as a
    /// timer-driven switch; the timer is refilled only when the transition ends.
    /// </summary>
    private void WalkingWithPlayerForceSwitch(WithPlayerState forcedState)
    {
        switch (forcedState)
        {
            case WithPlayerState.TRANSITIONING_OUT_OF_REACH:
                withPlayerStartPoint = 1.0f;
                withPlayerEndPoint = enemyDetail.movementDistance;
                break;
            case WithPlayerState.TRANSITIONING_WITH_PLAYER:
                withPlayerStartPoint = enemyDetail.movementDistance;
                withPlayerEndPoint = 1.0f;
                break;

        }
        currentWithPlayerState = forcedState;
        withPlayerTransitionProgress = 0;
    }

    /// <summary>
    /// Each shot waits rangedAttackRate seconds, triggers the attack animation, waits a short
    /// wind-up, then fires.
    /// </summary>
    private IEnumerator RangeAttacker()
    {
        while (true)
        {
            yield return new WaitForSeconds(RangedAttackRateBasedOnDistance());
            animator.SetTrigger("attack");

            if(enemyDetail.spriteInfo == "zBird")
            {
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return new WaitForSeconds(BOUNCE_DURATION);
            }

            GameObject projectileObject = Instantiate(enemyDetail.enemyPrefabInfo.rangedProjectilePrefab);

            // Non-trajectory shots fly along projectileAngle in degrees: 180 gives (-1, 0),
            // straight left. Trajectory shots always use (-1, 1), up-left at 45°, so they ignore
            // the angle and get an impulse √2 times projectileForce.
            float theta = Mathf.Deg2Rad * enemyDetail.projectileAngle;

            bool isParabolic = enemyDetail.projectileType == EnemyProjectileType.TRAJECTORY;
            Vector2 projectileDirection = isParabolic ? new Vector2(-1, 1) : new Vector2(Mathf.Cos(theta), Mathf.Sin(theta));
            float projectileHeight = gameObject.transform.position.y + enemyDetail.projectileOffset;

            // Spawned 0.6 units left of the enemy, at projectileOffset above its y.
            projectileObject.transform.position = new Vector2(gameObject.transform.position.x - 0.6f, projectileHeight);

            projectileObject.GetComponent<Rigidbody2D>().AddForce(projectileDirection * enemyDetail.projectileForce, ForceMode2D.Impulse);
            projectileObject.GetComponent<CircleCollider2D>().enabled = true;

            // Projectile damage uses the same difficulty scaling as health.
            projectileObject.GetComponent<EnemyProjectile>().Init(DamageBasedOnDifficulty(), enemyDetail.projectileLifetime, enemyDetail.projectileTracksDown);
        }
    }

    /// <summary>
    /// Integer arithmetic: with base 10, 2 per level, difficulty 3 and healthScale 2, health is 2 ×
    /// (10 + 2 × 2) = 28; difficulty 1 gives the scaled base.
    /// </summary>
    private int HealthBasedOnDifficulty()
    {
        return (enemyDetail.healthScale * (GlobalConfig.instance.data.enemyBaseHealth + (difficulty - 1) * GlobalConfig.instance.data.enemyHealthPerLevel));
    }

    /// <summary>
    /// With base attack 5, 1 per level, difficulty 4 and damageScale 1, damage is 5 + 3 = 8.
    /// </summary>
    public int DamageBasedOnDifficulty()
    {
        return enemyDetail.damageScale * (GlobalConfig.instance.data.enemyBaseAttack + (difficulty - 1) * GlobalConfig.instance.data.enemyAttackPerLevel);
    }

    /// <summary>
    /// Returns the data's rate unchanged; distance plays no part.
    /// </summary>
    public float RangedAttackRateBasedOnDistance()
    {
        return enemyDetail.rangedAttackRate;
    }

    public float GetCurrentHealth()
    {
        return currentHealth;
    }

    public float GetMaxHealth()
    {
        return maxHealth;
    }

    public void Jump()
    {
        // The x and y impulse parts are drawn separately from their ranges.
        rb2D.AddForce(new Vector2(enemyDetail.jumpForceX.RandomValue(), enemyDetail.jumpForceY.RandomValue()), ForceMode2D.Impulse);
    }

    public enum WithPlayerState
    {
        TRANSITIONING_OUT_OF_REACH, TRANSITIONING_WITH_PLAYER, OUT_OF_REACH, WITH_PLAYER
    }

}
