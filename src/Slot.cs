using System;
using UnityEngine;

/// <summary>
/// A party or roster place on the barracks screen. It holds at most one hero card (SlotItem); a card dropped on it asks
/// RequestMove, which swaps the cards of the two slots and tells each party slot's owner which hero it holds now.
/// </summary>
public class Slot : MonoBehaviour
{
    public GameObject itemPrefab;

    public SlotItem item { get; private set; }
    public bool partySlot { get; private set; }

    Action<string> onChange;

    /// <summary>
    /// onChange gets the shortCode of the hero that moves into this slot, or an empty string when it is left empty.
    /// </summary>
    public void Setup(bool partySlot, Character character, Action<string> onChange)
    {
        this.partySlot = partySlot;
        this.onChange = onChange;

        if (character != null)
        {
            SlotItem newItem = Instantiate(itemPrefab, transform).GetComponent<SlotItem>();
            Place(newItem);
            newItem.Setup(character);
        }
    }

    public void RequestMove(SlotItem moving)
    {
        Slot from = moving.slot;
        SlotItem displaced = item;

        if (onChange != null)
        {
            onChange(moving.character.shortCode);
        }
        if (from.onChange != null)
        {
            from.onChange(displaced == null ? string.Empty : displaced.character.shortCode);
        }

        from.Place(displaced);
        Place(moving);
    }

    void Place(SlotItem newItem)
    {
        item = newItem;
        if (item != null)
        {
            item.slot = this;
            item.ResetPosition();
        }
    }
}
