/*
 * Serializable record of a crafting job's character, slot, item, amounts and start time.
 */
using System;
using UnityEngine;
using GameSparks.Core;

[Serializable]
public class CraftingTimePair
{
    public string character;
    public int slotId;
    public string itemKey;
    public int amount;
    public int amountCollected;
    public DateTime startTime;
}
