/*
 * Detail panel for the chosen blueprint. Setup clears old ingredient rows and shows the item, or
 * blanks the panel and disables its buttons when the blueprint is null. RefreshUI clamps the
 * amount, prices it, checks gold and each ingredient, formats the total brew time and rebuilds the
 * rows. The plus and minus handlers change the amount and refresh, and Brew passes character,
 * slot, item and amount to CraftingManager. The fields are set by Setup and read by the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingSelectedBlueprint : MonoBehaviour
{
    public Image itemSprite;
    public Text itemName;
    public Text itemDescription;
    public Text itemAmount;
    public Text coinCost;
    public Text brewDurationLabel;
    public Image brewButtonPotionIcon;
    public Button brewButton;
    public Button plusButton;
    public Button minusButton;
    public GameObject ingredientPrefab;
    public Transform ingredientAnchor;

    CraftingBlueprint currentBlueprint;
    int currentAmount;
    int slotId;
    Character character;

    public void Setup(Character character, int slotId, CraftingBlueprint blueprint)
    {
        this.character = character;

        foreach (Transform child in ingredientAnchor)
            Destroy(child.gameObject);

        currentBlueprint = blueprint;
        this.slotId = slotId;
        // With no blueprint, RefreshUI never runs and the plus, minus and brew buttons stay
        // disabled.
        if (blueprint == null)
        {

            itemName.text = string.Empty;
            itemDescription.text = string.Empty;
            itemAmount.text = "0";

            minusButton.interactable = false;
            plusButton.interactable = false;
            brewButton.interactable = false;
        }
        else
        {
            var item = ItemManager.instance.FindItem(currentBlueprint.craftedItemKey);


            itemName.text = item.displayName;
            itemDescription.text = item.upgradeDescription;

            // Each new blueprint starts at an amount of one.
            currentAmount = 1;
            RefreshUI();
        }
    }

    void RefreshUI()
    {
        var item = ItemManager.instance.FindItem(currentBlueprint.craftedItemKey);

        var maxCraftable       = currentBlueprint.GetMaxCraftable();

        // Clamped to maxCraftable first and then raised to 1, so with nothing craftable the amount
        // still reads 1, plus is off, and Brew depends on the checks below.
        currentAmount = System.Math.Min(currentAmount, maxCraftable);
        currentAmount = System.Math.Max(currentAmount, 1);

        minusButton.interactable = currentAmount > 1;
        // Plus is off at the maximum; minus is off at 1.
        plusButton.interactable = maxCraftable > 0 && currentAmount != maxCraftable;
        itemAmount.text = currentAmount.ToString();
        coinCost.text = (currentAmount * currentBlueprint.goldCost).ToString();

        var hasRequirements = true;

        // Gold is checked for the whole batch: 3 at a goldCost of 20 needs 60.
        if(CurrencyManager.instance.GetCurrency(Currency.GOLD) < currentAmount * currentBlueprint.goldCost)
        {
            hasRequirements = false;
        }
        foreach (var r in currentBlueprint.requiredItems)
        {
            var inventoryLevel = ItemManager.instance.GetItemCount(r.Key);
            // Each item's need scales with the amount, and any shortfall turns Brew off.
            var requiredAmount = r.Value * currentAmount;
            if (inventoryLevel < requiredAmount)
            {
                hasRequirements = false;
            }
        }

        var totalDuration = currentBlueprint.GetCraftTime(new CharacterSnapshot(character)) * currentAmount;
        string label;
        // With integer arithmetic, 3725 seconds gives "1h 2m" and 90 gives "1m 30s"; exactly 60
        // falls to the last branch and reads "60s".
        if (totalDuration >= 3600)
        {
            label = (totalDuration / 3600) + "h";
            label += " " + (totalDuration % 3600) / 60 + "m";
        }
        else if (totalDuration > 60)
        {
            label = (totalDuration / 60) + "m";
            label += " " + totalDuration % 60 + "s";
        }
        else
        {
            label = totalDuration + "s";
        }
            


        brewDurationLabel.text = label;
        brewButtonPotionIcon.sprite = item.icon;
        brewButton.interactable = hasRequirements;

        // The rows are rebuilt on every refresh so their counts match the current amount.
        foreach (Transform child in ingredientAnchor)
            Destroy(child.gameObject);

        foreach (var r in currentBlueprint.requiredItems)
        {
            var slot = Instantiate(ingredientPrefab, ingredientAnchor).GetComponent<CraftingIngredient>();
            slot.Setup(r.Key, r.Value * currentAmount);
        }
    }

    public void IncreaseAmount()
    {
        // No bound is applied here; RefreshUI clamps the value back into range.
        currentAmount++;
        RefreshUI();
    }

    public void DecreaseAmount()
    {
        currentAmount--;
        RefreshUI();
    }

    public void Brew()
    {
        // Brews the amount left by the last clamp, then closes the potion view.
        CraftingManager.instance.BeginCrafting(character.shortCode, slotId, currentBlueprint.craftedItemKey, currentAmount);
        UIManager.instance.craftingUi.HidePotions();
    }
}
