using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CurrencyData
{
    public int gold;
    public int cake;
    public DateTime cakeUpdateTime;
}

/// <summary>
/// The player's gold and cake. Cake grows back by itself (ConfigData.cakeGenerateQuantity every cakeGenerateFrequencyMins,
/// up to maxCake); cakeUpdateTime is when the next lot comes, and time with the game closed counts too.
/// </summary>
public class CurrencyManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    public static CurrencyManager instance;

    CurrencyData data = new CurrencyData();

    bool initialised;

    public DateTime cakeUpdateTime
    {
        get { return data.cakeUpdateTime; }
        set { data.cakeUpdateTime = value; }
    }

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
        GamesparksManager.instance.GetRuntimeData<CurrencyData>("currency", (received) =>
        {
            data = received;
            if (data.cakeUpdateTime == default(DateTime))
            {
                // A new player
                data.cake = GlobalConfig.instance.data.startingCake;
                data.cakeUpdateTime = DateTime.UtcNow;
            }
            initialised = true;
            GenerateCake();
            Save();
        });
    }

    void Update()
    {
        if (initialised)
        {
            GenerateCake();
        }
    }

    void GenerateCake()
    {
        ConfigData config = GlobalConfig.instance.data;
        TimeSpan frequency = TimeSpan.FromMinutes(config.cakeGenerateFrequencyMins);
        bool generated = false;
        while (data.cake < config.maxCake && data.cakeUpdateTime <= DateTime.UtcNow)
        {
            data.cake = Math.Min(config.maxCake, data.cake + config.cakeGenerateQuantity);
            data.cakeUpdateTime += frequency;
            generated = true;
        }

        // A full tin waits: the next lot comes a whole period after the first cake is spent
        if (data.cake >= config.maxCake)
        {
            data.cakeUpdateTime = DateTime.UtcNow + frequency;
        }
        if (generated)
        {
            Save();
        }
    }

    void Save()
    {
        GamesparksManager.instance.SetRuntimeData("currency", data);
    }

    public int GetCurrency(Currency currency)
    {
        return currency == Currency.GOLD ? data.gold : data.cake;
    }

    void SetCurrency(Currency currency, int amount)
    {
        if (currency == Currency.GOLD)
        {
            data.gold = amount;
        }
        else
        {
            data.cake = amount;
        }
        Save();
    }

    /// <summary>
    /// Spends the amount if the player has it; false (and nothing spent) otherwise.
    /// </summary>
    public bool SpendCurrency(Currency currency, int amount)
    {
        if (amount < 0 || GetCurrency(currency) < amount)
        {
            return false;
        }

        SetCurrency(currency, GetCurrency(currency) - amount);
        return true;
    }

    public void EarnCurrency(Currency currency, int amount, string source)
    {
        SetCurrency(currency, GetCurrency(currency) + amount);

        var options = new Dictionary<string, object>();
        options.Add("currency", currency.ToString());
        options.Add("amount", amount);
        options.Add("source", source);
        Telemetry.Telemetry.SendTelemetry("currency_earned", "1", options);
    }
}
