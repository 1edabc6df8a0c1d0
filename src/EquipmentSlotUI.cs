/*
 * Builds the potion picker for one slot. The first row has a null key and requirement 0. Then
 * comes one row per held item of the slot's colour, enabled only when the held count meets that
 * item's requirement, and finally the list is resized to fit. Hide destroys the whole object, so
 * each display needs its own instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentSlotUI : MonoBehaviour
{
	public static EquipmentSlotUI instance;

	public GameObject buttonPrefab;
	List<GameObject> activeButtons;
	[SerializeField] GameObject selectionParent;
    [SerializeField] Transform buttonAnchor;

	public void Show(CharacterSnapshot snapshot, int slot)
	{
		activeButtons = new List<GameObject>();

		//will include the remove slot option + every option where collected > 0
        GameObject button = Instantiate(buttonPrefab, buttonAnchor);
        button.GetComponent<EquipmentSelectionButton>().Setup(true, snapshot.character, null, slot, 0);
        activeButtons.Add(button);

        foreach (KeyValuePair<string, int> entry in ItemManager.instance.GetItems(snapshot.character.GetSlot(slot)))
		{
            int amount = ItemManager.instance.GetItemCount(entry.Key);
            // Items with a zero count get no row, so an unowned potion never appears.
            if(amount == 0)
            {
                continue;
            }
            
			button = Instantiate(buttonPrefab, buttonAnchor);
            int requirement = UpgradeManager.instance.GetPotionRequirement(snapshot.character.shortCode, entry.Key);
            button.GetComponent<EquipmentSelectionButton>().Setup(amount >= requirement, snapshot.character, entry.Key, slot, requirement);
            activeButtons.Add(button);
			
		}
		
        selectionParent.SetActive(true);

        //now adjust the parent area to just the right size
        float size = 20;
        // The height is 20 plus each row's height and 10 spacing; three 80-high rows give 20 + 3 ×
        // 90 = 290.
        foreach (GameObject go in activeButtons)
        {
            size += go.GetComponent<RectTransform>().rect.height + 10;
        }
        buttonAnchor.GetComponent<RectTransform>().sizeDelta = new Vector2(0, size);
    }

	public void Hide()
	{
		Destroy (gameObject);
	}
}
