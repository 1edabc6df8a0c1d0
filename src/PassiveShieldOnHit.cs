/*
 * Puts a temporary shield on the owner when triggered, up to maxUsesPerRun times. PerformAbility
 * spawns the shield and sets its lifetime from activeDuration at the owner's level. OnUpdate
 * counts that lifetime down while movement is enabled, then removes the shield and turns
 * invulnerability off.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Forever Quest/Passive Abilities/Passive ShieldOnHit")]
public class PassiveShieldOnHit : PassiveAbilityModule {
    public AnimationCurve activeDuration;
    public int maxUsesPerRun;
    public GameObject shieldEffectPrefab;

    private int timesUsed;
    private float activeTimer;
    private GameObject shieldObject;
    private bool shieldActivated;
    private AnimatedCharacter character;

    public override void Init(AnimatedCharacter character) {
        // The use count is reset only here, so the cap counts uses since the last Init.
        timesUsed = 0;
        
        this.character = character;
    }

    public override bool PerformAbility() {
        // Returns false once the cap is reached, so callers can see that no shield was raised.
        if (timesUsed >= maxUsesPerRun) return false;

        shieldObject = Instantiate(shieldEffectPrefab);
        shieldObject.transform.SetParent(character.gameObject.transform);
        shieldObject.transform.localPosition = new Vector3(0.15f, 0f, 0f); 
        timesUsed++;
        activeTimer = activeDuration.Evaluate(character.characterLevel);
        shieldActivated = true;
        return true;
    }

    public override void OnUpdate() {
        if (!SessionManager.instance.playerInputManager.movementEnabled) return;
        if(!shieldActivated) return;
        if (activeTimer > 0) {
            activeTimer -= Time. deltaTime;
        }
        else {
            Destroy(shieldObject);
            character.ToggleInvulnerability(false);
            shieldActivated = false;

        }
    }
}
