/*
 * Pairs a crafting slot's state with its timing info as a value type, so copies are independent.
 */
using UnityEngine;
using Utils;

public struct CraftingSlot
{
    public CraftingSlotState state;
    public CraftingTimePair craftingInfo;

    public CraftingSlot(CraftingSlotState state, CraftingTimePair craftingInfo)
    {
        this.state = state;
        this.craftingInfo = craftingInfo;
    }
}
