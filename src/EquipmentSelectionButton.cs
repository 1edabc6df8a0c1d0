/*
 * Sets up one row of the potion picker for a character's slot. A found item shows its icon, name,
 * upgrade text and an owned/required count, and any other key shows an empty "NONE" row. When
 * enabled, a click assigns the key to the slot and hides the picker; otherwise the button is made
 * non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EquipmentSelectionButton : MonoBehaviour
{
    public Image equipmentImage;
    public TextMeshProUGUI equipmentCount;
    public TextMeshProUGUI equipmentName;
    public TextMeshProUGUI equipmentDesc;
    public Text amountLabel;
    public Text emptyText;
    public Button selectionButton;

    private string itemKey;

    public void Setup(bool enabled, Character character, string itemKey, int slot, int requirement)
    {
        this.itemKey = itemKey;

        if (enabled)
        {
            // The listener is added without clearing earlier ones, so each row relies on Setup
            // running once per instance.
            selectionButton.onClick.AddListener(() => {
                UpgradeManager.instance.SetSlot(character.shortCode, slot, itemKey);
                UIManager.instance.potionSelection.Hide();
            });
        }
        else
        {
            selectionButton.interactable = false;
        }

		Item item = ItemManager.instance.FindItem(itemKey);

		if (item == null) {
			equipmentImage.gameObject.SetActive (false);
			equipmentName.text = string.Empty;
			equipmentDesc.text = string.Empty;
			equipmentCount.text = string.Empty;
			emptyText.text = "NONE";
			amountLabel.text = string.Empty;
		} else {
			emptyText.text = string.Empty;
			equipmentImage.gameObject.SetActive (true);
	        equipmentImage.sprite = item.icon;
	        equipmentName.text = item.displayName;
	        equipmentDesc.text = item.upgradeDescription;
			equipmentCount.text = string.Empty;
            // Reads as owned over required, e.g. "3/5" when three are held and five are needed.
            amountLabel.text = ItemManager.instance.GetItemCount(itemKey).ToString() + "/" + requirement;
		}

    }

    
}
