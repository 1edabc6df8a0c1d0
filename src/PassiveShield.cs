/*
 * Keeps a recurring shield on the party leader that absorbs one hit from the listed damage
 * sources, then recharges for downTime seconds. OnBeginRun arms it, OnUpdate creates the shield
 * object once the recharge ends, OnTakeDamage consumes it, and arriving at a campfire disarms it
 * until the next run.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Forever Quest/Passive Abilities/Passive Shield")]
public class PassiveShield : PassiveAbilityModule {
    public float downTime;
    public List<DamageSource> blockedSources;
    public GameObject shieldEffectPrefab;
    public Vector2 shieldOffset;
    public Color tintColour;
    public Color fadedTintColour;

    private bool shieldActive;
    private float activeTimer;
    private GameObject shieldObject;
    private string originalCharacterKey;

    public override void Init(AnimatedCharacter character) {
        base.Init(character);

        originalCharacterKey = character.snapshot.character.shortCode;
    }

    public override void OnBeginRun() {
        shieldActive = true;
        // A zero timer lets the shield appear on the first update where movement is enabled.
        activeTimer = 0f;
        base.OnBeginRun();
    }

    public override void OnArrivedCampfire() {
        shieldActive = false;
        Destroy(shieldObject);
        base.OnArrivedCampfire();
    }

    public override void OnTakeDamage(DamageSource source, ref bool successfulHit, ref int damage) {
        // A hit whose successfulHit is already false leaves the shield and its timer in place.
        if (activeTimer <= 0f && shieldActive && blockedSources.Contains(source)) {
            if (successfulHit) {
                damage = 0;
                Destroy(shieldObject);
                activeTimer = downTime;
            }
        }

        base.OnTakeDamage(source, ref successfulHit, ref damage);
    }

    public override void OnCharacterDied(AnimatedCharacter character) {
        if(character.snapshot.character.shortCode == originalCharacterKey) {
            shieldActive = false;
        }
        // The shield object is removed on any death; unless the owner died, OnUpdate recreates it
        // on the current active character.
        Destroy(shieldObject);
        base.OnCharacterDied(character);
    }

    public override void OnUpdate() {
        if (!SessionManager.instance.playerInputManager.movementEnabled) return;
        if (!shieldActive) return;
        if (activeTimer > 0f) activeTimer -= Time.deltaTime;
        else {
            // The null check keeps at most one shield at a time, and because Unity treats a
            // destroyed object as null, a consumed shield is rebuilt here.
            if (shieldObject == null && shieldEffectPrefab != null) {
                shieldObject = Instantiate(shieldEffectPrefab);
                shieldObject.transform.SetParent(PartyController.instance.ActiveCharacter.gameObject.transform);
                shieldObject.transform.localPosition = new Vector3(shieldOffset.x, shieldOffset.y, 0f);
                shieldObject.GetComponent<ShieldEffect>().startColor = tintColour;
                shieldObject.GetComponent<ShieldEffect>().endColor = fadedTintColour;
            }
        }
        base.OnUpdate();
    }
}
