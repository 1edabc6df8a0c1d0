using System;
using GameSparks.Api.Requests;
using UnityEngine;

[Serializable]
public class GatchaSaveData
{
    public DateTime nextEarnTimestamp;
    public ItemStack itemToCollect;
}

/// <summary>
/// The wish machine: a wish turns into a random item stack, which waits in the machine until collected. The wishes come
/// in batches (ConfigData.gatchaGenerateUses); once a batch is used up the next comes gatchaGenerateFrequency seconds later.
/// The wishes left are a currency of the player's account on the server ("GATCHA").
/// </summary>
public class Gatcha : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    public static Gatcha instance;

    /// <summary>
    /// When the next wish can be made (in the past while one can).
    /// </summary>
    public DateTime nextEarnTimestamp { get { return data.nextEarnTimestamp; } }

    GatchaSaveData data = new GatchaSaveData();

    const string SAVE_KEY = "gatcha";
    const string ITEM_MAP = "gatcha";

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
        GamesparksManager.instance.GetRuntimeData<GatchaSaveData>(SAVE_KEY, (received) =>
        {
            data = received;
        });
    }

    public ItemStack GetItemToCollect()
    {
        return data.itemToCollect != null && !string.IsNullOrEmpty(data.itemToCollect.shortCode) ? data.itemToCollect : null;
    }

    /// <summary>
    /// Makes a wish if one can be made: the callback gets the new item stack, or null.
    /// </summary>
    public void Transmogrify(Action<ItemStack> callback)
    {
        if (GetItemToCollect() != null || nextEarnTimestamp >= DateTime.UtcNow)
        {
            callback(null);
            return;
        }

        ItemStack stack = ItemManager.instance.GetRandomItems(ITEM_MAP, 1, 100, false).Find(x => x.amount > 0);
        if (stack == null)
        {
            callback(null);
            return;
        }

        // With none left and the wait over, a new batch has come
        int uses = SaveManager.instance.GetGatchaUses();
        if (uses <= 0)
        {
            uses = Math.Max(1, GlobalConfig.instance.data.gatchaGenerateUses);
        }
        uses--;
        SetUses(uses);
        if (uses <= 0)
        {
            data.nextEarnTimestamp = DateTime.UtcNow.AddSeconds(GlobalConfig.instance.data.gatchaGenerateFrequency);
        }

        data.itemToCollect = stack;
        Save();
        callback(stack);
    }

    public void Collect()
    {
        ItemStack stack = GetItemToCollect();
        if (stack == null)
        {
            return;
        }

        data.itemToCollect = null;
        Save();
        ItemManager.instance.GiftItem(stack.shortCode, stack.amount);
    }

    /// <summary>
    /// An extra wish, now (the advert's reward).
    /// </summary>
    public void ResetGatcha()
    {
        if (SaveManager.instance.GetGatchaUses() <= 0)
        {
            SetUses(1);
        }
        data.nextEarnTimestamp = DateTime.UtcNow.AddSeconds(-1);
        Save();
    }

    void SetUses(int uses)
    {
        SaveManager.instance.SetGatchaUses(uses);

        new LogEventRequest()
            .SetEventKey("SET_CURRENCY")
            .SetEventAttribute("name", "GATCHA")
            .SetEventAttribute("value", uses)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.Log("Error when trying to set the wishes left: " + response.Errors.JSON);
                }
            });
    }

    void Save()
    {
        GamesparksManager.instance.SetRuntimeData(SAVE_KEY, data);
    }
}
