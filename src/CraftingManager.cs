using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class CraftingSaveData
{
    public List<int> unlockedSlots = new List<int>();
    public List<CraftingTimePair> crafts = new List<CraftingTimePair>();
}

/// <summary>
/// The alchemy lab: its tables (fixed for gold), and the potions a hero brews on a table from ingredients and gold, one
/// after the other, to be collected as they are done.
/// </summary>
public class CraftingManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    public static CraftingManager instance;

    public CraftingDatabase craftingDatabase;

    /// <summary>
    /// One per table (ConfigData.alchemyTableUnlockCosts); a table that costs nothing is fixed from the start.
    /// </summary>
    public CraftingSlot[] slots = new CraftingSlot[0];

    /// <summary>
    /// The lab's level: castle levels reached since the lab opened (0 when it opens). Blueprints up to it can be brewed.
    /// </summary>
    public int level
    {
        get { return BuildingManager.instance.CurrentLevel - BuildingManager.instance.GetBuildingUnlockLevel(UnlockableBuildingType.ALCHEMY); }
    }

    List<int> unlockedSlots = new List<int>();

    const string SAVE_KEY = "crafting";

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        InitialiseRuntimeData();
    }

    public void InitialiseRuntimeData()
    {
        GamesparksManager.instance.GetRuntimeData<CraftingSaveData>(SAVE_KEY, OnCraftingReceived);
    }

    void OnCraftingReceived(CraftingSaveData data)
    {
        int[] costs = GlobalConfig.instance.data.alchemyTableUnlockCosts;
        unlockedSlots = data.unlockedSlots ?? new List<int>();
        slots = new CraftingSlot[costs.Length];

        for (int i = 0; i < slots.Length; i++)
        {
            CraftingTimePair craft = data.crafts == null ? null : data.crafts.Find(x => x.slotId == i);
            if (craft != null)
            {
                slots[i] = new CraftingSlot(CraftingSlotState.ACTIVE, craft);
            }
            else
            {
                slots[i] = new CraftingSlot(costs[i] <= 0 || unlockedSlots.Contains(i) ? CraftingSlotState.EMPTY : CraftingSlotState.LOCKED, null);
            }
        }
    }

    void Update()
    {
        // A hero taken off the lab elsewhere (e.g. moved into the party) stops brewing: the unused materials come back.
        if (!CharacterManager.instance.IsRuntimeDataInitialised) return;

        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].state == CraftingSlotState.ACTIVE
                && CharacterManager.instance.GetCharacterState(slots[i].craftingInfo.character) != CharacterState.MAKING_POTIONS)
            {
                CancelCraft(i);
            }
        }
    }

    public List<CraftingBlueprint> GetAllBlueprints()
    {
        return craftingDatabase.blueprints;
    }

    public CraftingBlueprint GetBlueprint(string itemKey)
    {
        return craftingDatabase.blueprints.Find(x => x.craftedItemKey == itemKey);
    }

    public int GetUnlockCost(int slot)
    {
        return GlobalConfig.instance.data.alchemyTableUnlockCosts[slot];
    }

    public void UnlockCraftingSlot(int slot)
    {
        int cost = GetUnlockCost(slot);
        if (slots[slot].state != CraftingSlotState.LOCKED || CurrencyManager.instance.GetCurrency(Currency.GOLD) < cost)
        {
            return;
        }

        CurrencyManager.instance.SpendCurrency(Currency.GOLD, cost);
        unlockedSlots.Add(slot);
        slots[slot] = new CraftingSlot(CraftingSlotState.EMPTY, null);
        Save();
        UpdateAvailSlotsDisplay();
    }

    /// <summary>
    /// The hero starts brewing amount potions on the table: the ingredients and gold for all of them are taken now.
    /// </summary>
    public void BeginCrafting(string character, int slotId, string itemKey, int amount)
    {
        CraftingBlueprint blueprint = GetBlueprint(itemKey);
        if (blueprint == null || amount < 1 || slots[slotId].state != CraftingSlotState.EMPTY
            || blueprint.GetMaxCraftable() < amount || CurrencyManager.instance.GetCurrency(Currency.GOLD) < blueprint.goldCost * amount)
        {
            Debug.LogWarning("Cannot brew " + amount + " " + itemKey + " on table " + slotId);
            return;
        }

        foreach (var requirement in blueprint.requiredItems)
        {
            ItemManager.instance.RemoveItem(requirement.Key, requirement.Value * amount);
        }
        CurrencyManager.instance.SpendCurrency(Currency.GOLD, blueprint.goldCost * amount);
        CharacterManager.instance.ChangeCharacterState(character, CharacterState.MAKING_POTIONS);

        slots[slotId] = new CraftingSlot(CraftingSlotState.ACTIVE, new CraftingTimePair
        {
            character = character,
            slotId = slotId,
            itemKey = itemKey,
            amount = amount,
            amountCollected = 0,
            startTime = DateTime.UtcNow
        });
        Save();
        UpdateAvailSlotsDisplay();
    }

    /// <summary>
    /// Potions of the table's order finished by now (at most the amount ordered).
    /// </summary>
    int GetAmountBrewed(CraftingTimePair info)
    {
        int craftTime = GetBlueprint(info.itemKey).GetCraftTime(new CharacterSnapshot(CharacterManager.instance.GetCharacter(info.character)));
        long brewed = DateTime.UtcNow.Subtract(info.startTime).Ticks / TimeSpan.FromSeconds(craftTime).Ticks;
        return (int)Math.Max(0, Math.Min(brewed, info.amount));
    }

    /// <summary>
    /// Puts the table's finished, uncollected potions in the bag. Once all are collected the hero is free again.
    /// </summary>
    public void Collect(int slotId, out string itemKey, out int amountCollected)
    {
        itemKey = null;
        amountCollected = 0;
        if (slots[slotId].state != CraftingSlotState.ACTIVE)
        {
            return;
        }

        CraftingTimePair info = slots[slotId].craftingInfo;
        itemKey = info.itemKey;
        int brewed = GetAmountBrewed(info);
        amountCollected = brewed - info.amountCollected;

        if (amountCollected > 0)
        {
            info.amountCollected = brewed;
            ItemManager.instance.GiftItem(itemKey, amountCollected);
        }

        if (info.amountCollected >= info.amount)
        {
            FreeSlot(slotId);
        }
        Save();
    }

    /// <summary>
    /// Stops the table: finished potions go to the bag, the ingredients and gold of the unbrewed ones come back, the hero is free.
    /// </summary>
    public void CancelCraft(int slotId)
    {
        if (slots[slotId].state != CraftingSlotState.ACTIVE)
        {
            return;
        }

        CraftingTimePair info = slots[slotId].craftingInfo;
        CraftingBlueprint blueprint = GetBlueprint(info.itemKey);
        int brewed = GetAmountBrewed(info);
        int unused = info.amount - brewed;

        if (brewed > info.amountCollected)
        {
            ItemManager.instance.GiftItem(info.itemKey, brewed - info.amountCollected);
        }
        if (unused > 0)
        {
            foreach (var requirement in blueprint.requiredItems)
            {
                ItemManager.instance.GiftItem(requirement.Key, requirement.Value * unused);
            }
            if (blueprint.goldCost > 0)
            {
                CurrencyManager.instance.EarnCurrency(Currency.GOLD, blueprint.goldCost * unused, "Crafting refund");
            }
        }

        FreeSlot(slotId);
        Save();
    }

    void FreeSlot(int slotId)
    {
        string character = slots[slotId].craftingInfo.character;
        slots[slotId] = new CraftingSlot(CraftingSlotState.EMPTY, null);

        if (CharacterManager.instance.GetCharacterState(character) == CharacterState.MAKING_POTIONS)
        {
            CharacterManager.instance.ChangeCharacterState(character, CharacterState.IDLE);
        }
        UpdateAvailSlotsDisplay();
    }

    /// <summary>
    /// The finished potions waiting on the tables, one stack per table.
    /// </summary>
    public List<ItemStack> GetAllItemsToCollect()
    {
        List<ItemStack> toCollect = new List<ItemStack>();
        foreach (CraftingSlot slot in slots)
        {
            if (slot.state == CraftingSlotState.ACTIVE)
            {
                int amount = GetAmountBrewed(slot.craftingInfo) - slot.craftingInfo.amountCollected;
                if (amount > 0)
                {
                    toCollect.Add(new ItemStack { shortCode = slot.craftingInfo.itemKey, amount = amount });
                }
            }
        }
        return toCollect;
    }

    public bool IsNoteworthy()
    {
        return GetAllItemsToCollect().Count > 0;
    }

    /// <summary>
    /// Shows on the open lab how many of the fixed tables have a hero at work.
    /// </summary>
    public void UpdateAvailSlotsDisplay()
    {
        if (!UIManager.instance.IsCraftingActive())
        {
            return;
        }

        UIManager.instance.craftingUi.UpdateAssignCount(slots.Count(x => x.state == CraftingSlotState.ACTIVE),
            slots.Count(x => x.state != CraftingSlotState.LOCKED));
    }

    void Save()
    {
        GamesparksManager.instance.SetRuntimeData(SAVE_KEY, new CraftingSaveData
        {
            unlockedSlots = unlockedSlots,
            crafts = slots.Where(x => x.state == CraftingSlotState.ACTIVE).Select(x => x.craftingInfo).ToList()
        });
    }
}
