using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class IdleManagerSaveData : IdleSaveData
{
    // UTC ticks until which the mine's boost lasts
    public long boostEndTime;
}

/// <summary>
/// The mine: heroes put on its deposits (fixed for gold) mine gold into a bank, in real time and also while the game is
/// closed, up to the bank's cap; the player empties the bank into the wallet. Cake buys a boost that speeds mining for a while.
/// </summary>
public class IdleManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    public static IdleManager instance;

    [Header("Boost")]
    public float boostMultiplier = 2f;
    public int boostDurationSeconds = 60;
    public int boostCostPerMiner = 2;

    public event Action OnBankedGoldChange;

    /// <summary>
    /// One per deposit (ConfigData.miningSlotUnlockCosts), by slotId; characterId is empty when nobody mines there.
    /// </summary>
    public List<IdleSlot> slots { get { return data.slots; } }

    public List<int> unlockedSlots { get { return data.unlockedSlots; } }

    /// <summary>
    /// The bank grows with the castle.
    /// </summary>
    public int bankCapLevel { get { return BuildingManager.instance.CurrentLevel; } }

    public int bankCap { get { return (int)GlobalConfig.instance.data.maxBankedGoldCap.Evaluate(bankCapLevel); } }

    public bool boostActive { get { return DateTime.UtcNow.Ticks < data.boostEndTime; } }

    /// <summary>
    /// The gold in the bank now: what was banked at the last change plus what the miners dug since.
    /// </summary>
    public int bankedGold { get { return GetBankedGold(DateTime.UtcNow.Ticks); } }

    IdleManagerSaveData data = new IdleManagerSaveData { slots = new List<IdleSlot>(), unlockedSlots = new List<int>() };
    int lastReportedGold;

    const string SAVE_KEY = "idle";
    const float UPDATE_TICK = 1f;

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
        GamesparksManager.instance.GetRuntimeData<IdleManagerSaveData>(SAVE_KEY, OnIdleReceived);
    }

    void OnIdleReceived(IdleManagerSaveData received)
    {
        int[] costs = GlobalConfig.instance.data.miningSlotUnlockCosts;
        data = received;
        data.unlockedSlots = data.unlockedSlots ?? new List<int>();
        data.slots = data.slots ?? new List<IdleSlot>();

        for (int i = 0; i < costs.Length; i++)
        {
            if (data.slots.Find(x => x.slotId == i) == null)
            {
                data.slots.Add(new IdleSlot { slotId = i, characterId = string.Empty });
            }
            if (costs[i] <= 0 && !data.unlockedSlots.Contains(i))
            {
                data.unlockedSlots.Add(i);
            }
        }
        data.slots = data.slots.OrderBy(x => x.slotId).ToList();

        if (data.lastCalculatedTime == 0)
        {
            data.lastCalculatedTime = DateTime.UtcNow.Ticks;
        }
        ReportBankedGold();
    }

    void Update()
    {
        // A hero taken out of the mine elsewhere (e.g. moved into the party) leaves the deposit
        if (!CharacterManager.instance.IsRuntimeDataInitialised) return;

        foreach (IdleSlot slot in data.slots)
        {
            if (!string.IsNullOrEmpty(slot.characterId) && CharacterManager.instance.GetCharacterState(slot.characterId) != CharacterState.MINING)
            {
                SetSlot(slot.slotId, string.Empty);
            }
        }
    }

    public int GetUnlockCost(int slotId)
    {
        return GlobalConfig.instance.data.miningSlotUnlockCosts[slotId];
    }

    public void UnlockSlot(int slotId)
    {
        int cost = GetUnlockCost(slotId);
        if (data.unlockedSlots.Contains(slotId) || CurrencyManager.instance.GetCurrency(Currency.GOLD) < cost)
        {
            return;
        }

        CurrencyManager.instance.SpendCurrency(Currency.GOLD, cost);
        data.unlockedSlots.Add(slotId);
        Save();
    }

    /// <summary>
    /// Puts the hero to work on the deposit (sending back whoever mined there); an empty code only sends the miner back.
    /// </summary>
    public void SetSlot(int slotId, string characterCode)
    {
        IdleSlot slot = data.slots[slotId];
        if (slot.characterId == characterCode || (string.IsNullOrEmpty(slot.characterId) && string.IsNullOrEmpty(characterCode)))
        {
            return;
        }

        // What was mined at the old rate is banked first
        Settle();

        if (!string.IsNullOrEmpty(slot.characterId) && CharacterManager.instance.GetCharacterState(slot.characterId) == CharacterState.MINING)
        {
            CharacterManager.instance.ChangeCharacterState(slot.characterId, CharacterState.IDLE);
        }

        slot.characterId = characterCode ?? string.Empty;
        if (!string.IsNullOrEmpty(characterCode))
        {
            CharacterManager.instance.ChangeCharacterState(characterCode, CharacterState.MINING);
        }
        Save();
    }

    /// <summary>
    /// The hero's mining rate at its level (its own curve, else the game's: CharacterManager sets it).
    /// </summary>
    public int GetGoldPerMinute(string characterCode)
    {
        Character character = CharacterManager.instance.GetCharacter(characterCode);
        if (character == null)
        {
            return 0;
        }

        return (int)character.miningRate.Evaluate(new CharacterSnapshot(character).upgradeLevel);
    }

    int GetBankedGold(long now)
    {
        int goldPerMinute = data.slots.Where(x => !string.IsNullOrEmpty(x.characterId) && data.unlockedSlots.Contains(x.slotId))
            .Sum(x => GetGoldPerMinute(x.characterId));

        double minutes = TimeSpan.FromTicks(Math.Max(0, now - data.lastCalculatedTime)).TotalMinutes;
        double boostedMinutes = TimeSpan.FromTicks(Math.Max(0, Math.Min(now, data.boostEndTime) - data.lastCalculatedTime)).TotalMinutes;
        double mined = goldPerMinute * (minutes + boostedMinutes * (boostMultiplier - 1));

        return (int)Math.Min(Math.Max(bankCap, data.bankedGold), data.bankedGold + Math.Floor(mined));
    }

    void Settle()
    {
        long now = DateTime.UtcNow.Ticks;
        data.bankedGold = GetBankedGold(now);
        data.lastCalculatedTime = now;
    }

    /// <summary>
    /// Moves the bank into the wallet.
    /// </summary>
    public void EarnBankedGold()
    {
        Settle();
        int gold = data.bankedGold;
        if (gold <= 0)
        {
            return;
        }

        data.bankedGold = 0;
        Save();
        CurrencyManager.instance.EarnCurrency(Currency.GOLD, gold, "Mine");
    }

    public void StartUpdateTick()
    {
        StopCoroutine("UpdateTick");
        StartCoroutine("UpdateTick");
    }

    public void EndUpdateTick()
    {
        StopCoroutine("UpdateTick");
    }

    System.Collections.IEnumerator UpdateTick()
    {
        while (true)
        {
            ReportBankedGold();
            yield return new WaitForSeconds(UPDATE_TICK);
        }
    }

    void ReportBankedGold()
    {
        int gold = bankedGold;
        if (gold != lastReportedGold)
        {
            lastReportedGold = gold;
            if (OnBankedGoldChange != null) OnBankedGoldChange();
        }
    }

    /// <summary>
    /// Cake for a boost: more miners, dearer.
    /// </summary>
    public int GetBoostCost()
    {
        return boostCostPerMiner * Math.Max(1, data.slots.Count(x => !string.IsNullOrEmpty(x.characterId)));
    }

    /// <summary>
    /// The boost (already paid for) multiplies the mining rate for boostDurationSeconds.
    /// </summary>
    public void ApplyBoost()
    {
        Settle();
        data.boostEndTime = DateTime.UtcNow.AddSeconds(boostDurationSeconds).Ticks;
        Save();
    }

    /// <summary>
    /// The bank is full: mining is going to waste.
    /// </summary>
    public bool IsNoteworthy()
    {
        return bankCap > 0 && bankedGold >= bankCap;
    }

    void Save()
    {
        GamesparksManager.instance.SetRuntimeData(SAVE_KEY, data);
        ReportBankedGold();
    }
}
