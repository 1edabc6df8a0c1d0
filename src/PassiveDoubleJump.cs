/*
 * Lets every active party member double jump from the start of each run until the character that
 * owns the ability dies. Init must run first so the owner's short code is known, and the death of
 * any other character changes nothing.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Passive Double Jump")]
public class PassiveDoubleJump : PassiveAbilityModule {
    public string originalCharacterKey;

    public override void Init(AnimatedCharacter character) {
        originalCharacterKey = character.snapshot.character.shortCode;
        base.Init(character);
    }

    public override void OnBeginRun() {
        foreach (var character in PartyController.instance.GetActiveParty()) {
            character.canDoubleJump = true;
        }
        base.OnBeginRun();
    }

    public override void OnCharacterDied(AnimatedCharacter character) {
        base.OnCharacterDied(character);

        if (character.snapshot.character.shortCode != originalCharacterKey) return;
        foreach (var animatedCharacter in PartyController.instance.GetActiveParty()) {
            animatedCharacter.canDoubleJump = false;
        }
    }
}
