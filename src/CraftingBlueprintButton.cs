/*
 * One entry in the blueprint list. Setup shows the crafted item's icon and name, greys the icon
 * when nothing can be crafted now, shows the craft time for the given character, and makes a click
 * report this button and its blueprint to the crafting UI. ToggleButtonState swaps the background
 * between selected and normal.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingBlueprintButton : MonoBehaviour
{
    public Image itemSprite;
    public Text itemName;
    public Text itemCraftDuration;
    public Button selectButton;
    public Image buttonBg;
    public Sprite activeSprite;
    public Sprite normalSprite;
    CraftingBlueprint currentBlueprint;

    public void Setup(Character character, CraftingBlueprint blueprint)
    {
        currentBlueprint = blueprint;
        
        var item = ItemManager.instance.FindItem(blueprint.craftedItemKey);

        // The name label is optional.
        if (itemName != null)
            itemName.text = item.displayName;

        itemSprite.sprite = item.icon;

        itemSprite.color = currentBlueprint.GetMaxCraftable() > 0 ? Color.white : Color.gray;

        
        // The time is computed from a snapshot of the character and labelled in seconds.
        itemCraftDuration.text = blueprint.GetCraftTime(new CharacterSnapshot(character)).ToString() + " secs";
        selectButton.interactable = true;
        selectButton.onClick.AddListener(() => { UIManager.instance.craftingUi.SetCurrentBlueprint(this, blueprint); });
        
    }

    public void ToggleButtonState(bool toggleOn)
    {
        buttonBg.sprite = toggleOn ? activeSprite : normalSprite;
    }
}
