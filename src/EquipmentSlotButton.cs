/*
 * Shows one equipment slot of a character, coloured by the slot type the character defines at
 * slotNum. Setup picks the sprite and prompt, wires the click to open the potion picker for this
 * slot, and subscribes RefreshUI to UpgradeManager's change event. RefreshUI shows either the
 * equipped item with its requirement or an empty slot, highlighted when a potion of that colour
 * can be afforded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EquipmentSlotButton : MonoBehaviour
{
	public Image equipmentImage;
	public TextMeshProUGUI equipmentName;
	public TextMeshProUGUI equipmentDesc;
	public TextMeshProUGUI promptText;
	public Button selectionButton;
	public Image slotImage;
	public Sprite redSlot;
	public Sprite yellowSlot;
	public Sprite blueSlot;
	public Sprite blankSlot;
	public GameObject prompt;
	public int slotNum;


	Item.EquipmentSlot slot;
	CharacterSnapshot snapshot;

	public void Setup(CharacterSnapshot snapshot)
	{
		this.snapshot = snapshot;
		slot = snapshot.character.GetSlot(slotNum);
        switch (slot)
        {
            case Item.EquipmentSlot.NONE:
                slotImage.sprite = blankSlot;
                break;
            case Item.EquipmentSlot.RED:
                slotImage.sprite = redSlot;
                promptText.text = "ADD RED POTION";
                break;
            case Item.EquipmentSlot.YELLOW:
                slotImage.sprite = yellowSlot;
                promptText.text = "ADD YELLOW POTION";
                break;
            case Item.EquipmentSlot.BLUE:
                slotImage.sprite = blueSlot;
                promptText.text = "ADD BLUE POTION";
                break;
        }
        // Clearing first keeps repeated Setup calls from stacking several open-picker handlers on
        // the button.
        selectionButton.onClick.RemoveAllListeners();
        selectionButton.onClick.AddListener(() => {
			UIManager.instance.potionSelection.Show (snapshot, slotNum);
        });

		// Removing before adding keeps exactly one subscription however often Setup runs;
		// OnDestroy removes it again so a destroyed button is not refreshed.
		UpgradeManager.instance.OnEquipmentChange -= RefreshUI;
		UpgradeManager.instance.OnEquipmentChange += RefreshUI;
		RefreshUI();
	}

	private void RefreshUI()
	{
		
        Item item = UpgradeManager.instance.GetSlot(snapshot.character.shortCode, slotNum);
        prompt.SetActive(item == null);

        // Locked characters get a non-interactable slot, whether or not it is filled.
        selectionButton.interactable = CharacterManager.instance.GetCharacterState(snapshot.character.shortCode) != CharacterState.LOCKED;

        // The empty-key requirement judges affordability for any potion in an empty slot; a filled
        // slot replaces it with the equipped item's requirement.
        int requirement = UpgradeManager.instance.GetPotionRequirement(snapshot.character.shortCode, string.Empty);
        if(item == null)
        {
            gameObject.SetActive(true);
            float highlightAlpha = 0.25f;
            equipmentImage.gameObject.SetActive(false);
            equipmentName.text = string.Empty;
            //check if we possess any potions at this slot, if so highlight
            foreach (KeyValuePair<string, int> entry in ItemManager.instance.GetItems(slot))
            {
                int amount = ItemManager.instance.GetItemCount(entry.Key);
                // The slot is drawn at full opacity if at least one potion of its colour is held
                // in the required amount, otherwise at 0.25 alpha; with requirement 3, counts of 1
                // and 4 light it.
                if(amount >= requirement)
                {
                    highlightAlpha = 1f;
                }
            }

            selectionButton.GetComponent<Image>().color = new Color(1, 1, 1, highlightAlpha);
        }
        else
        {
            gameObject.SetActive(true);
            requirement = UpgradeManager.instance.GetPotionRequirement(snapshot.character.shortCode, item.shortCode);
            equipmentImage.gameObject.SetActive(true);
            equipmentImage.sprite = item.icon;
            // A requirement above one is appended, so an item needing three shows as "Name (3)".
            equipmentName.text = requirement > 1 ? string.Format("{0} ({1})", item.displayName, requirement) : item.displayName;
        }
    }

	void OnDestroy()
	{
		UpgradeManager.instance.OnEquipmentChange -= RefreshUI;
	}

}
