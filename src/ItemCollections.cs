/*
 * Serializable data: an ItemMap ties a short code to candidate items, each with an amount range
 * and a rarity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PotentialMappedItem
{
    public string itemKey;
    public RangedInt amount;
    public Item.SpawnRarity rarity;
}

[Serializable]
public class ItemMap
{
    public string shortCode;
    public List<PotentialMappedItem> potentialItems;
}
