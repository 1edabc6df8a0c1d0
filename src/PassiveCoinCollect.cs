/*
 * Gives the coin magnet to whichever party member leads, for as long as the ability's owner lives.
 * Init records the owner's short code and turns the magnet on for the leader only. Each leader
 * change repeats that while the ability is active, and the owner's death turns every magnet off
 * and stops further updates.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Forever Quest/Passive Abilities/Passive CoinCollect")]
public class PassiveCoinCollect : PassiveAbilityModule {
    private bool isActive;
    private string characterKey;

    public override void Init(AnimatedCharacter character) {
        isActive = true;
        PartyController.instance.GetActiveParty().ForEach(x => x.coinMagnet.SetState(x == PartyController.instance.ActiveCharacter));
        characterKey = character.snapshot.character.shortCode;
        base.Init(character);
    }

    public override void OnLeaderChange() {
        if (isActive) {
            PartyController.instance.GetActiveParty().ForEach(x => x.coinMagnet.SetState(x == PartyController.instance.ActiveCharacter));
        }
        base.OnLeaderChange();
    }

    public override void OnCharacterDied(AnimatedCharacter character) {
        // Deaths of other characters leave the magnets as they are.
        if (character.snapshot.character.shortCode == characterKey) {
            PartyController.instance.GetActiveParty().ForEach(x => x.coinMagnet.SetState(false));
            isActive = false;
        }
        base.OnCharacterDied(character);


    }
}
