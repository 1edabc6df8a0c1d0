/*
 * Every delayBetweenHeals seconds of play, heals one randomly chosen wounded party member and
 * attaches a heal effect above them. OnUpdate counts the timer down only while movement is
 * enabled, so pauses don't advance it. Init must run first to set the owner and the timer.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Passive Heal")]
public class PassiveHeal : PassiveAbilityModule {
    public int percentageHealthToHeal;
    public float delayBetweenHeals;

    private AnimatedCharacter character;
    private float timer;

    public override void Init(AnimatedCharacter character) {
        this.character = character;
        timer = delayBetweenHeals;
    }

    private void Heal() {
        // The timer restarts even when nobody is wounded, so the next check waits a full delay.
        timer = delayBetweenHeals;
        var party = PartyController.instance.GetActiveParty();
        var damagedCharacters = new List<AnimatedCharacter>();
        foreach (var animatedCharacter in party) {
            // A member counts as wounded when their current health is below their hitpoints.
            if (animatedCharacter.currentHealth < animatedCharacter.snapshot.character.hitpoints) {
                damagedCharacters.Add(animatedCharacter);
            }
        }

        if (damagedCharacters.Count > 0) {
            var index = UnityEngine.Random.Range(0, damagedCharacters.Count);
            var healthRestored = damagedCharacters[index].Heal(percentageHealthToHeal);
            // The effect prefab comes from the owning character, not from the one being healed.
            var healEffect = UnityEngine.Object.Instantiate(character.healEffectPrefab);
            healEffect.transform.SetParent(damagedCharacters[index].gameObject.transform);
            healEffect.transform.localPosition = new Vector3(0f, 0.8f, 0f);
            healEffect.GetComponent<HealEffect>().Init(healthRestored);
        }
    }

    public override void OnUpdate() {
        if (!SessionManager.instance.playerInputManager.movementEnabled) return;
        if (timer > 0) {
            timer -= Time.deltaTime;
            return;
        }
        Heal();
    }
}
