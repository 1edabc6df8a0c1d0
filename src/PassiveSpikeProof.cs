/*
 * Cancels every spike hit and marks the whole party as hovering in their animators. The owner's
 * death clears the hovering flag, but spike hits are still cancelled afterwards.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Passive Spike Proof")]
public class PassiveSpikeProof : PassiveAbilityModule {
    private string owningCharacterKey;

    public override void Init(AnimatedCharacter character) {
        owningCharacterKey = character.snapshot.character.shortCode;
        base.Init(character);
        // Hovering is set on the members who are in the active party at that moment.
        foreach (var partyCharacter in PartyController.instance.GetActiveParty()) {
            partyCharacter.spriteAnchor.GetComponent<Animator>().SetBool("hovering", true);
        }
    }

    public override void OnTakeDamage(DamageSource source, ref bool successfulHit, ref int damage) {
        // Both the damage and successfulHit are cleared, so later handlers see a missed hit.
        if (source == DamageSource.SPIKES) {
            damage = 0;
            successfulHit = false;
        }
        base.OnTakeDamage(source, ref successfulHit, ref damage);
    }

    public override void OnCharacterDied(AnimatedCharacter deadCharacter) {
        base.OnCharacterDied(deadCharacter);
        if (deadCharacter.snapshot.character.shortCode != owningCharacterKey) return;
        foreach (var partyCharacter in PartyController.instance.GetActiveParty()) {
            partyCharacter.spriteAnchor.GetComponent<Animator>().SetBool("hovering", false);
        }
    }
}
