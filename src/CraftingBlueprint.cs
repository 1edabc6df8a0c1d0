using UnityEngine;
using System;
using Utils;

/// <summary>
/// A blueprint containing the necessary information to craft an item, including requirements, costs, where used, result etc.
/// </summary>
[Serializable]
public class CraftingBlueprint {

	public string craftedItemKey;
	public int craftingLevel;
	public StringIntDictionary requiredItems;
	public int goldCost;
	public int craftTime;

    /// <summary>
    /// The maximum number of this item that can be crafted, given the materials on hand.
    /// </summary>
	public int GetMaxCraftable()
    {
		var max = 0;
		var foundAnyMatch = false;
		
		foreach (var itemKey in requiredItems.Keys)
		{
			if(ItemManager.instance.FindItem(itemKey) != null){
				var possibleFromItem = ItemManager.instance.GetItemCount(itemKey) / requiredItems[itemKey];
				if (!foundAnyMatch || possibleFromItem < max) max = possibleFromItem;
				foundAnyMatch = true;
			}

		}

		return max;
	}
	
	/// <summary>
	/// The minimum time to craft an item, given a maximum possible crafting level
	/// </summary>
	/// <param name="character">The character doing the crafting</param>
	public int GetCraftTime(CharacterSnapshot character)
	{
		var maxPossibleLevel = CharacterManager.MaxPossibleLevel() * 4;
		var skillLevelProportion = (float) character.skill / maxPossibleLevel;
		var effectiveTime = (int) (craftTime * GlobalConfig.instance.data.craftTimes.Evaluate(skillLevelProportion));
		return Math.Max(1, effectiveTime);
	}
}
