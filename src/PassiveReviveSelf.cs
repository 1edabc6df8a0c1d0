/*
 * Brings the owner back to life on reaching a campfire if they died. Their state returns to IDLE,
 * the party controller revives them, and the continue button label is refreshed to match.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Passive Revive Self")]
public class PassiveReviveSelf : PassiveAbilityModule {

    private string characterKey;

    public override void Init(AnimatedCharacter animatedCharacter) {
        characterKey = animatedCharacter.snapshot.character.shortCode;
        base.Init(animatedCharacter);
    }

    public override void OnArrivedCampfire() {
        if (!CharacterManager.instance.GetIsAlive(characterKey)) {
            CharacterManager.instance.ChangeCharacterState(characterKey, CharacterState.IDLE);
            PartyController.instance.ReviveCharacter(CharacterManager.instance.GetCharacter(characterKey));
            SessionManager.instance.UpdateContinueButtonLabel();
        }
    }
}
