/// <summary>
/// Alchemy table state: LOCKED until bought, EMPTY when free, ACTIVE while brewing.
/// </summary>
public enum CraftingSlotState
{
    LOCKED,
    EMPTY,
    ACTIVE
}
