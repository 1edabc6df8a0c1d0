/*
 * Serializable item definition with display text, a crafting colour, the equipment slots it can
 * take and a currency conversion; its sprite is loaded from Resources on first use.
 */
using UnityEngine;

[System.Serializable]
public class Item
{
    public enum EquipmentSlot
    {
        NONE,
        RED,
        YELLOW,
        BLUE,
        CRAFTING_RESOURCE
    }

    public enum SpawnRarity
    {
        COMMON,
        UNCOMMON,
        RARE,
        SUPER_RARE,
        NEVER
    }

    public string shortCode;
    public string displayName;
    public string description;
    public string upgradeDescription;
    public Color craftingColour;
    public string spriteName;
    Sprite _icon;
    public Sprite icon
    {
        get
        {
            // Unity's object check also treats a destroyed sprite as missing; if the load fails
            // the cache stays empty, so each later access tries Resources.Load again.
            if (!_icon)
            {
                _icon = Resources.Load<Sprite>(spriteName);
            }
            return _icon;
        }
    }
    [Tooltip("Can this item be directly equipped to a character?")]
    public EquipmentSlot[] slots;
    public bool fillsPotionSlot;

    public Currency currencyConversionType;
    public int currencyConversionAmount;
}
