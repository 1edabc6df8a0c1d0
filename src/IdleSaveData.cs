/*
 * Serializable idle state: unlocked slot numbers, slot entries pairing a slot id with a character
 * id, a stored time, and banked gold that starts at zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IdleSaveData
{
    public List<int> unlockedSlots;

    public List<IdleSlot> slots;

    public long lastCalculatedTime;

    public int bankedGold = 0;
}

[Serializable]
public class IdleSlot
{
    public int slotId;

    public string characterId;
}
