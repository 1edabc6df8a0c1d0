/*
 * Shows one crafting ingredient as an icon and a "have/need" count. Setup returns whether the
 * requirement is met, drawing grey with the outline off when stock falls short and white
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingIngredient : MonoBehaviour
{
    public Image ingredientSprite;
    public Text ingredientAmount;
    public bool compact = false;

    public bool Setup(string itemKey, int amount)
    {
        var item = ItemManager.instance.FindItem(itemKey);
        var inventoryLevel = ItemManager.instance.GetItemCount(itemKey);
        ingredientSprite.sprite = item.icon;
        // In compact mode a need of one shows no text, only the icon; otherwise 3 owned of 5 reads
        // "3/5".
        ingredientAmount.text = amount > 1 || !compact ? inventoryLevel + "/" + amount : string.Empty;
        if (inventoryLevel < amount)
        {
            ingredientAmount.color = Color.grey;
            // The label needs an Outline component.
            ingredientAmount.GetComponent<Outline>().enabled = false;
            ingredientSprite.color = Color.grey;
            return false;
        }
        else
        {
            ingredientAmount.color = Color.white;
            ingredientAmount.GetComponent<Outline>().enabled = true;
            ingredientSprite.color = Color.white;
            return true;
        }
    }
}
