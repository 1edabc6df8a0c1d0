using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UpgradeSaveData
{
    public List<UpgradeData> heroes = new List<UpgradeData>();
}

/// <summary>
/// Hero levels and the potions put in each hero's three slots. Level 1 goes up for gold alone; after that all three
/// slots must hold potions, which the level-up uses up. A potion is taken from the bag when it goes in a slot and
/// given back when it comes out.
/// </summary>
public class UpgradeManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    // Stats gained per level; CharacterSnapshot.DeriveLevel turns them back into a level
    const int ATTACK_PER_LEVEL = 10;
    const int HEALTH_PER_LEVEL = 100;
    const int POTION_SLOTS = 3;

    public static UpgradeManager instance;

    public event Action OnEquipmentChange;

    UpgradeSaveData save = new UpgradeSaveData();

    void Awake()
    {
        instance = this;
        InitialiseRuntimeData();
    }

    public void InitialiseRuntimeData()
    {
        GamesparksManager.instance.GetRuntimeData<UpgradeSaveData>("upgrades", (data) =>
        {
            save = data;
            EquipmentChanged();
        });
    }

    void EquipmentChanged()
    {
        if (OnEquipmentChange != null)
        {
            OnEquipmentChange();
        }
    }

    UpgradeData GetData(string shortCode)
    {
        UpgradeData data = save.heroes.Find(x => x.shortCode == shortCode);
        if (data == null)
        {
            data = new UpgradeData { shortCode = shortCode, upgradeLevel = 1 };
            save.heroes.Add(data);
        }
        if (data.potionsEquipped == null)
        {
            data.potionsEquipped = new Utils.IntStringDictionary();
        }
        return data;
    }

    void Save()
    {
        GamesparksManager.instance.SetRuntimeData("upgrades", save);
        EquipmentChanged();
    }

    public void ApplyUpgrades(CharacterSnapshot snapshot)
    {
        int level = GetUpgradeLevel(snapshot.character.shortCode);
        snapshot.damage += (level - 1) * ATTACK_PER_LEVEL;
        snapshot.maxHealth += (level - 1) * HEALTH_PER_LEVEL;
        snapshot.skill += level * snapshot.character.skill;
        snapshot.luck += level * snapshot.character.luck;
    }

    public int GetUpgradeLevel(string shortCode)
    {
        return GetData(shortCode).upgradeLevel;
    }

    public int GetUpgradeCost(string shortCode)
    {
        return (int)CharacterManager.instance.GetUpgradeCurve(shortCode).Evaluate(GetUpgradeLevel(shortCode));
    }

    /// <summary>
    /// How many of a potion a slot takes at the hero's level (the hero's curve or the game's).
    /// </summary>
    public int GetPotionRequirement(string shortCode, string itemKey)
    {
        Character character = CharacterManager.instance.GetCharacter(shortCode);
        return Mathf.Max(1, (int)character.potionRequirements.Evaluate(GetUpgradeLevel(shortCode)));
    }

    public Item GetSlot(string shortCode, int slot)
    {
        UpgradeData data = GetData(shortCode);
        return data.potionsEquipped.ContainsKey(slot) ? ItemManager.instance.FindItem(data.potionsEquipped[slot]) : null;
    }

    /// <summary>
    /// Puts the potion in the slot (null or empty takes the slot's potion out).
    /// </summary>
    public void SetSlot(string shortCode, int slot, string itemKey)
    {
        UpgradeData data = GetData(shortCode);
        int requirement = GetPotionRequirement(shortCode, itemKey);
        if (!string.IsNullOrEmpty(itemKey) && !ItemManager.instance.RemoveItem(itemKey, requirement))
        {
            return;
        }

        if (data.potionsEquipped.ContainsKey(slot))
        {
            ItemManager.instance.GiftItem(data.potionsEquipped[slot], requirement);
            data.potionsEquipped.Remove(slot);
        }
        if (!string.IsNullOrEmpty(itemKey))
        {
            data.potionsEquipped.Add(slot, itemKey);
        }
        Save();
    }

    /// <summary>
    /// Slots that hold a potion, counting a slot that takes none as full.
    /// </summary>
    public int SlotsFilled(string shortCode)
    {
        Character character = CharacterManager.instance.GetCharacter(shortCode);
        int filled = 0;
        for (int i = 0; i < POTION_SLOTS; i++)
        {
            if (character.GetSlot(i) == Item.EquipmentSlot.NONE || GetSlot(shortCode, i) != null)
            {
                filled++;
            }
        }
        return filled;
    }

    bool CanUpgrade(string shortCode)
    {
        int level = GetUpgradeLevel(shortCode);
        return CharacterManager.instance.GetCharacterState(shortCode) != CharacterState.LOCKED
            && level < CharacterManager.instance.MaxLevel
            && (level == 1 || SlotsFilled(shortCode) == POTION_SLOTS)
            && CurrencyManager.instance.GetCurrency(Currency.GOLD) >= GetUpgradeCost(shortCode);
    }

    public void Upgrade(string shortCode)
    {
        if (!CanUpgrade(shortCode) || !CurrencyManager.instance.SpendCurrency(Currency.GOLD, GetUpgradeCost(shortCode)))
        {
            return;
        }

        UpgradeData data = GetData(shortCode);
        data.upgradeLevel++;
        data.potionsEquipped.Clear();
        Save();
    }

    /// <summary>
    /// The hero can level up now, or an empty slot can take a potion from the bag.
    /// </summary>
    public bool IsNoteworthy(string shortCode)
    {
        if (CanUpgrade(shortCode))
        {
            return true;
        }
        if (GetUpgradeLevel(shortCode) == 1 || GetUpgradeLevel(shortCode) >= CharacterManager.instance.MaxLevel)
        {
            return false;
        }

        Character character = CharacterManager.instance.GetCharacter(shortCode);
        int requirement = GetPotionRequirement(shortCode, string.Empty);
        for (int i = 0; i < POTION_SLOTS; i++)
        {
            if (GetSlot(shortCode, i) != null || character.GetSlot(i) == Item.EquipmentSlot.NONE) continue;

            foreach (KeyValuePair<string, int> entry in ItemManager.instance.GetItems(character.GetSlot(i)))
            {
                if (ItemManager.instance.GetItemCount(entry.Key) >= requirement)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
