/*
 * Shows one mine deposit slot in one of three states. Setup takes whether the slot is locked and
 * which character mines it: locked hides the sprite and shows the fix button only when unlocking
 * costs gold, occupied plays the character's sprite and animator, and empty shows the empty
 * button. Click opens the matching popup to pay to fix, send the miner back to town, or pick a
 * hero, or it reports that no idle heroes exist. Each change writes to IdleManager and then
 * refreshes the mine's slot list, which calls Setup again.
 */
using UnityEngine;
using UnityEngine.UI;

public class IdleSlotUI : MonoBehaviour
{
    public GameObject fixButton;
    public GameObject emptyButton;

	bool locked;
    int slot;

    [Header("Character")]
    [SerializeField]
    Animator characterAnim;
    [SerializeField]
    SpriteRenderer characterSprite;
	Character character;
	
	const string POPUP_UNLOCK_TITLE = "Broken Pickaxe";
	const string POPUP_UNLOCK_MSG = "If fixed, one of your heroes could mine gold from this deposit. \n \n Cost: {0} gold";
	const string POPUP_UNLOCK_YES = "Fix";
	const string POPUP_UNLOCK_NO = "Cancel";
	const string POPUP_HEROES_TITLE = "No Heroes";
	const string POPUP_HEROES_MSG = "You currently have no free heroes to mine here. Visit the Barracks to free some up, or to unlock more!";
	const string POPUP_HEROES_YES = "OK";
	const string POPUP_STOP_MINING_TITLE = "Stop Mining";
	const string POPUP_STOP_MINING_MSG = "{0} is currently generating {1} gold per minute. \n \n Send them back to town?";
	const string POPUP_STOP_MINING_YES = "Yes";
	const string POPUP_STOP_MINING_NO = "No";

    public void Setup(bool locked, string characterKey, int slot)
    {
        character = CharacterManager.instance.GetCharacter(characterKey);
        this.slot = slot;
        this.locked = locked;
        // Both buttons start hidden so a slot set up again never keeps a button from its previous
        // state.
        fixButton.SetActive(false);
        emptyButton.SetActive(false);

        if (locked)
        {
            characterSprite.gameObject.SetActive(false);

            int unlockCost = IdleManager.instance.GetUnlockCost(slot);

            // A cost of zero or less leaves the fix button hidden, and Click then does nothing for
            // this locked slot.
            fixButton.SetActive(unlockCost > 0);
        }
        else
        {
            if (character != null)
            {
                characterSprite.gameObject.SetActive(true);
                characterSprite.sprite = character.spriteInfo.sprite;
                characterSprite.transform.SetLocalPositionY(character.spriteInfo.yOffset);
                characterSprite.flipX = character.spriteInfo.xFlip;

                characterAnim.runtimeAnimatorController = character.spriteInfo.animator;
                // Rebind after swapping the controller resets the animator to the new controller
                // before the running flag is set.
                characterAnim.Rebind();
                characterAnim.SetBool("running", false);
            }
            else
            {
                characterSprite.gameObject.SetActive(false);
                emptyButton.SetActive(true);
            }
        }
    }

    public void UpdateProductionAmount()
    {
		
    }

    public void Click()
    {
        if (locked)
        {
            int unlockCost = IdleManager.instance.GetUnlockCost(slot);

            if (unlockCost > 0)
            {
				// Fix is pressable only when gold at popup time covers the cost; for example, a
				// cost of 500 with 499 gold leaves it disabled.
				UIManager.instance.popup.Show(POPUP_UNLOCK_TITLE, string.Format(POPUP_UNLOCK_MSG, unlockCost), new PopupAction[2]
				{
                	new PopupAction(POPUP_UNLOCK_YES, delegate
				    {
				        IdleManager.instance.UnlockSlot(slot);
				        EnvironmentManager.instance.mine.RefreshSlotList();
				    }, CurrencyManager.instance.GetCurrency(Currency.GOLD) >= unlockCost),
					new PopupAction (POPUP_UNLOCK_NO, delegate {}, true)
				});
            }
        }
        else if (character != null)
        {
			UIManager.instance.popup.Show(POPUP_STOP_MINING_TITLE, string.Format(POPUP_STOP_MINING_MSG, character.displayName, IdleManager.instance.GetGoldPerMinute(character.shortCode)), new PopupAction[2]
			{
				new PopupAction(POPUP_STOP_MINING_YES, delegate
				{
					// Writing an empty id clears the slot, freeing its miner.
					IdleManager.instance.SetSlot(slot, string.Empty);
					EnvironmentManager.instance.mine.RefreshSlotList();
				}, true),
				new PopupAction(POPUP_STOP_MINING_NO, delegate {}, true)
			});
        }
        else
        {
			// The picker is opened only when at least one idle character exists; otherwise an
			// OK-only popup explains why.
			if (CharacterManager.instance.GetCharacters(new CharacterState[] { CharacterState.IDLE }).Count == 0)
			{
				UIManager.instance.popup.Show(POPUP_HEROES_TITLE, POPUP_HEROES_MSG, new PopupAction[1]
				{
					new PopupAction(POPUP_HEROES_YES, delegate {}, true)
				});
			}
			else
			{
				// The picker's callback writes the chosen character's shortCode, or an empty id
				// for null, then redraws the slots.
				UIManager.instance.heroSelection.Show((Character c) =>
				{
					// Get a character to mine
					IdleManager.instance.SetSlot(slot, c == null ? string.Empty : c.shortCode); // Set the new character on the slot
					EnvironmentManager.instance.mine.RefreshSlotList(); // Update the UI
				}, HeroDetail.GPS);
			}
        }
    }
}
