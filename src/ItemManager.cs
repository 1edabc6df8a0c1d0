using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ItemDefinitions
{
    public List<Item> items = new List<Item>();
}

[System.Serializable]
public class ItemSaveData
{
    public List<ItemStack> items = new List<ItemStack>();
}

/// <summary>
/// The item definitions from the server, the player's bag (counts by shortCode) and the drops rolled from the item database's maps.
/// </summary>
public class ItemManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    public static ItemManager instance;

    public ItemDatabase itemDatabase;

    /// <summary>
    /// Raised with the item's shortCode whenever the bag changes (null after a load).
    /// </summary>
    public event System.Action<string> OnItemChange;

    /// <summary>
    /// What the bag gained during the current run, shown on the results screen.
    /// </summary>
    public Dictionary<string, int> itemsFromRun = new Dictionary<string, int>();

    List<Item> items = new List<Item>();
    Dictionary<string, int> inventory = new Dictionary<string, int>();

    const string DEFS_KEY = "defs_items";
    const string SAVE_KEY = "items";

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        InitialiseRuntimeData();
    }

    public void InitialiseRuntimeData()
    {
        GamesparksManager.instance.GetRuntimeData<ItemDefinitions>(DEFS_KEY, (defs) =>
        {
            items = defs.items ?? new List<Item>();
            GamesparksManager.instance.GetRuntimeData<ItemSaveData>(SAVE_KEY, OnItemsReceived);
        });
    }

    void OnItemsReceived(ItemSaveData data)
    {
        inventory.Clear();
        if (data.items != null)
        {
            foreach (ItemStack stack in data.items)
            {
                inventory[stack.shortCode] = stack.amount;
            }
        }

        if (OnItemChange != null) OnItemChange(null);
    }

    public Item FindItem(string shortCode)
    {
        return items.Find(x => x.shortCode == shortCode);
    }

    public int GetItemCount(string shortCode)
    {
        int count;
        return shortCode != null && inventory.TryGetValue(shortCode, out count) ? count : 0;
    }

    /// <summary>
    /// Every item that fits the slot, with the amount held (zero included).
    /// </summary>
    public Dictionary<string, int> GetItems(Item.EquipmentSlot slot)
    {
        return items.Where(x => x.slots != null && x.slots.Contains(slot)).ToDictionary(x => x.shortCode, x => GetItemCount(x.shortCode));
    }

    public Dictionary<string, int> GetResources()
    {
        return GetItems(Item.EquipmentSlot.CRAFTING_RESOURCE);
    }

    public void RunStart()
    {
        itemsFromRun.Clear();
    }

    /// <summary>
    /// Adds items to the bag; an item that stands for a currency is paid out in that currency instead.
    /// </summary>
    public void GiftItem(string shortCode, int amount)
    {
        Item item = FindItem(shortCode);
        if (item == null || amount <= 0)
        {
            Debug.LogWarning("Cannot gift " + amount + " of item " + shortCode);
            return;
        }

        if (SessionManager.instance != null && SessionManager.instance.currentGameStatus == SessionManager.GameStatus.IN_PLAY)
        {
            int fromRun;
            itemsFromRun.TryGetValue(shortCode, out fromRun);
            itemsFromRun[shortCode] = fromRun + amount;
        }

        if (item.currencyConversionAmount > 0)
        {
            CurrencyManager.instance.EarnCurrency(item.currencyConversionType, item.currencyConversionAmount * amount, "Item " + shortCode);
            return;
        }

        ChangeCount(shortCode, amount);
    }

    /// <summary>
    /// Takes items out of the bag; false (and nothing taken) when there are not enough.
    /// </summary>
    public bool RemoveItem(string shortCode, int amount)
    {
        if (amount < 0 || GetItemCount(shortCode) < amount)
        {
            return false;
        }

        ChangeCount(shortCode, -amount);
        return true;
    }

    /// <summary>
    /// Rolls the drops of the item map with that shortCode (an enemy, or the wish machine): quantity rolls, each dropping
    /// with dropChance percent; the item is drawn by its rarity's drop rate, raised by the party's luck.
    /// Without allowDuplicates an item drops at most once.
    /// </summary>
    public List<ItemStack> GetRandomItems(string shortCode, int quantity, int dropChance, bool allowDuplicates)
    {
        List<ItemStack> drops = new List<ItemStack>();
        ItemMap map = itemDatabase.itemMaps.Find(x => x.shortCode == shortCode);
        if (map == null || map.potentialItems == null)
        {
            return drops;
        }

        List<PotentialMappedItem> candidates = new List<PotentialMappedItem>(map.potentialItems);
        int luck = GetPartyLuck();

        for (int i = 0; i < quantity && candidates.Count > 0; i++)
        {
            if (Random.Range(0, 100) >= dropChance)
            {
                continue;
            }

            PotentialMappedItem picked = PickByRarity(candidates, luck);
            if (picked == null)
            {
                break;
            }

            int amount = picked.amount.RandomValue();
            ItemStack stack = drops.Find(x => x.shortCode == picked.itemKey);
            if (stack == null)
            {
                drops.Add(new ItemStack { shortCode = picked.itemKey, amount = amount });
            }
            else
            {
                stack.amount += amount;
            }

            if (!allowDuplicates)
            {
                candidates.Remove(picked);
            }
        }

        return drops;
    }

    PotentialMappedItem PickByRarity(List<PotentialMappedItem> candidates, int luck)
    {
        ConfigData config = GlobalConfig.instance.data;
        float[] weights = candidates.Select(x => x.rarity == Item.SpawnRarity.NEVER ? 0f :
            ValueAt(config.dropRates, (int)x.rarity, 1f) * (1f + luck * ValueAt(config.luckModifiers, (int)x.rarity, 0f))).ToArray();

        float total = weights.Sum();
        if (total <= 0)
        {
            return null;
        }

        float roll = Random.Range(0f, total);
        for (int i = 0; i < candidates.Count; i++)
        {
            if (weights[i] > 0 && roll < weights[i])
            {
                return candidates[i];
            }
            roll -= weights[i];
        }
        return candidates[System.Array.FindLastIndex(weights, x => x > 0)];
    }

    static float ValueAt(float[] values, int index, float fallback)
    {
        return values != null && index < values.Length ? values[index] : fallback;
    }

    int GetPartyLuck()
    {
        return PartyController.instance == null ? 0 : PartyController.instance.GetActiveParty().Sum(x => x.snapshot == null ? 0 : x.snapshot.luck);
    }

    void ChangeCount(string shortCode, int delta)
    {
        inventory[shortCode] = GetItemCount(shortCode) + delta;

        GamesparksManager.instance.SetRuntimeData(SAVE_KEY, new ItemSaveData
        {
            items = inventory.Select(x => new ItemStack { shortCode = x.Key, amount = x.Value }).ToList()
        });

        if (OnItemChange != null) OnItemChange(shortCode);
    }
}
