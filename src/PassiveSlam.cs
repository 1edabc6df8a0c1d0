/*
 * Makes the party leader stomp on each attack while the owning character lives; the owner's death,
 * compared by reference, switches the ability off.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Slam")]
public class PassiveSlam : PassiveAbilityModule {

    private AnimatedCharacter character;
    private bool isActive;

    public override void Init(AnimatedCharacter character) {
        this.character = character;
        isActive = true;
    }

    public override void OnCharacterDied(AnimatedCharacter deadCharacter) {
        if (deadCharacter == character) isActive = false;
        base.OnCharacterDied(deadCharacter);
    }

    public override void OnAttack() {
        if (isActive) {
            // The current leader stomps, whichever member owns the ability.
            PartyController.instance.ActiveCharacter.Stomp();
        }
        base.OnAttack();
    }
}
