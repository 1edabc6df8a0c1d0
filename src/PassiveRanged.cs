/*
 * Fires a projectile automatically at a level-dependent interval while movement is enabled. Each
 * shot restarts the timer from delayBetweenAttacks at the owner's level, plays audio and the skill
 * animation, launches the projectile at a fixed angle and scales its damage with run difficulty.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Passive Ranged")]
public class PassiveRanged : PassiveAbilityModule {
    public GameObject projectilePrefab;
    public AudioEvent attackAudio;
    public float projectileForce;
    public float attackAngle;
    public int baseDamage;
    public int modDamage;
    public float projectileLifetime;
    public AnimationCurve delayBetweenAttacks;
    public Vector2 spawnOffset;

    private float attackTimer;
    private bool passiveEnabled;
    private AnimatedCharacter character;

    public override void Init(AnimatedCharacter character) {
        attackTimer = delayBetweenAttacks.Evaluate(character.characterLevel);
        this.character = character;
    }

    public override bool PerformAbility() {
        attackTimer = delayBetweenAttacks.Evaluate(character.characterLevel);
        attackAudio.Play(character.audioSource);
        character.characterAnimator.SetTrigger("skill");
        var spawnedProjectile = Instantiate(projectilePrefab);
        spawnedProjectile.transform.position = new Vector2(character.transform.position.x + spawnOffset.x, character.transform.position.y + spawnOffset.y);
        spawnedProjectile.GetComponent<CircleCollider2D>().enabled = true;

        // attackAngle is in degrees; an angle of 90 gives the unit vector (0, 1), straight up.
        var angle = Mathf.Deg2Rad * attackAngle;

        var normalizedVec2 = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        spawnedProjectile.GetComponent<Rigidbody2D>().AddForce(normalizedVec2 * projectileForce, ForceMode2D.Impulse);

        // The run's difficulty curve is sampled at the progress made toward the campfire and
        // truncated to an int.
        int difficultyAsPercentage = (int)SessionManager.instance.currentRun.difficulty.Evaluate(SessionManager.instance.campfireManager.GetPercentageProgressTowardsCampfire());
        // For example, baseDamage 5, modDamage 2 and difficulty 3 give 5 + 2 × 3 = 11 damage.
        spawnedProjectile.GetComponent<Projectile>().Init(baseDamage + (modDamage * difficultyAsPercentage), projectileLifetime);

        return true;
    }

    public override void OnUpdate() {
        if (!SessionManager.instance.playerInputManager.movementEnabled) return;
        if (attackTimer > 0) attackTimer -= Time.deltaTime;
        else PerformAbility();
    }
}
