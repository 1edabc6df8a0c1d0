/*
 * Keeps the player's save state in memory and mirrors most changes to GameSparks. Those setters
 * update SaveData first, then send a LogEventRequest, only logging errors without retrying or
 * undoing the local change. Loading is a chain: InitialiseRuntimeData requests the completionStars
 * runtime data, OnStarsReceived replaces the star dictionaries and then requests account details,
 * and OnPlayerDetailsReceived fills in ultra, region, gatcha uses and the special event before
 * marking the runtime data as initialised. Star values are ints in which 1 means earned.
 */
using System.Collections.Generic;
using Utils;
using UnityEngine;

[System.Serializable]
public class CurrencyTimer
{
    public System.DateTime cakeUpdateTime;
    public System.DateTime gatchaUpdateTime;
}


/// <summary>
/// A concrete non-generic subclass lets Unity serialize the dictionary type.
/// </summary>
[System.Serializable]
public class StringCharacterStateDictionary : SerializableDictionary<string, CharacterState>
{
}

[System.Serializable]
public class LocalSpecialEventData
{
    public long creationTime;
    public string runName;
    public bool completed;
}

[System.Serializable]
public class CoopSaveData
{
    public List<CoopRunData> runs = new List<CoopRunData>();
}

[System.Serializable]
public class CoopRunData
{
    public string runName;
    public bool rewardClaimed;
}

/// <summary>
/// The local snapshot starts at defaults in Awake. currentLocalSpecialEvent and coopSaveData stay
/// null until something assigns them, so their getters can return null.
/// </summary>
[System.Serializable]
public class SaveData
{
    public bool ultraEnabled;

    public StringIntDictionary completionStarsComplete = new StringIntDictionary();
    public StringIntDictionary completionStarsCombo = new StringIntDictionary();
    public StringIntDictionary completionStarsAllAlive = new StringIntDictionary();
    public LocalSpecialEventData currentLocalSpecialEvent;
    public CoopSaveData coopSaveData;

    public int gatchaUses;
    public int currentRegion;
}

/// <summary>
/// This is the shape of the completionStars runtime data. If any of its three dictionaries is
/// missing, OnStarsReceived resets all three.
/// </summary>
[System.Serializable]
public class CompletionStarsData
{
    public StringIntDictionary starComplete;
    public StringIntDictionary starCombo;
    public StringIntDictionary starAllAlive;
}

public class SaveManager : MonoBehaviour, IGamesparksRuntimeDataFetcher
{
    /// <summary>
    /// Assigned in Awake, so the last SaveManager to wake becomes the instance.
    /// </summary>
    public static SaveManager instance;

    public SaveData data;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        data = new SaveData();
    }

    /// <summary>
    /// This is set only when player details arrive without errors; an error response leaves it
    /// false.
    /// </summary>
    public bool IsRuntimeDataInitialised { get; private set; }

    public bool GetUltraEnabled()
    {
        return data.ultraEnabled;
    }

    public void SetUltraEnabled(bool ultraEnabled)
    {
        data.ultraEnabled = ultraEnabled;
        // The server receives the flag as 1 or 0 rather than as a bool.
        new GameSparks.Api.Requests.LogEventRequest().SetEventKey("SET_SCRIPT_DATA").SetEventAttribute("name", "ultraEnabled")
            .SetEventAttribute("value", ultraEnabled ? 1 : 0)
            .Send((response) => { if (response.HasErrors) Debug.Log("Error when trying to set ultra: " + response.Errors.JSON); });
    }

    /// <summary>
    /// For a run that is already stored, each star is overwritten only when the new value is 1, so
    /// a stored 1 is never lowered locally, while a new run stores whatever is passed. Example:
    /// stored 1 with new 0 keeps 1, and stored 0 with new 1 becomes 1.
    /// </summary>
    public void SetCompletionStars(string runName, int starComplete, int starCombo, int starNoDamage)
    {
        //Complete and hasnt gotten one before or had one from completion OR received new star level from combo and hasnt got one before
        if(data.completionStarsComplete.ContainsKey(runName))
        {
            if(starComplete == 1)
            {
                data.completionStarsComplete[runName] = starComplete;
            }
        }
        else
        {
            data.completionStarsComplete.Add(runName, starComplete);
        }

        if (data.completionStarsCombo.ContainsKey(runName))
        {
            if (starCombo == 1)
            {
                data.completionStarsCombo[runName] = starCombo;
            }
        }
        else
        {
            data.completionStarsCombo.Add(runName, starCombo);
        }

        if (data.completionStarsAllAlive.ContainsKey(runName))
        {
            if (starNoDamage == 1)
            {
                data.completionStarsAllAlive[runName] = starNoDamage;
            }
        }
        else
        {
            data.completionStarsAllAlive.Add(runName, starNoDamage);
        }

        // The request carries the raw arguments, including zeros that were not applied locally.
        new GameSparks.Api.Requests.LogEventRequest()
             .SetEventKey("SET_COMPLETION_STARS")
             .SetEventAttribute("shortCode", runName)
             .SetEventAttribute("starComplete", starComplete)
             .SetEventAttribute("starCombo", starCombo)
             .SetEventAttribute("starAllAlive", starNoDamage)
             .Send((response) =>
             {
                 if (response.HasErrors)
                 {
                     Debug.Log("Error when trying to set completion stars: " + response.Errors.JSON);
                 }

             });
    }

    /// <summary>
    /// Each out flag is true only when the run has an entry equal to 1; a missing run or any other
    /// value gives false.
    /// </summary>
    public void GetCompletionsStars(string runName, out bool completeStar, out bool comboStar, out bool starNoDamage)
    {
        if (data.completionStarsComplete.ContainsKey(runName))
        {
            if (data.completionStarsComplete[runName] == 1)
            {
                completeStar = true;
            }
            else
            {
                completeStar = false;
            }
        }
        else
        {
            completeStar = false;
        }

        if (data.completionStarsCombo.ContainsKey(runName))
        {
            if (data.completionStarsCombo[runName] == 1)
            {
                comboStar = true;
            }
            else
            {
                comboStar = false;
            }
        }
        else
        {
            comboStar = false;
        }

        if (data.completionStarsAllAlive.ContainsKey(runName))
        {
            if (data.completionStarsAllAlive[runName] == 1)
            {
                starNoDamage = true;
            }
            else
            {
                starNoDamage = false;
            }
        }
        else
        {
            starNoDamage = false;
        }
    }

    public void InitialiseRuntimeData()
    {
        GamesparksManager.instance.GetRuntimeData<CompletionStarsData>("completionStars", OnStarsReceived);
    }

    /// <summary>
    /// If any of the three dictionaries is null, all three are reset together so they stay
    /// consistent; otherwise the received objects are used directly.
    /// </summary>
    void OnStarsReceived(CompletionStarsData obj)
    {
        if (obj.starComplete == null || obj.starCombo == null || obj.starAllAlive == null)
        {
            data.completionStarsComplete = new StringIntDictionary();
            data.completionStarsCombo = new StringIntDictionary();
            data.completionStarsAllAlive = new StringIntDictionary();
        }
        else
        {
            data.completionStarsComplete = obj.starComplete;
            data.completionStarsCombo = obj.starCombo;
            data.completionStarsAllAlive = obj.starAllAlive;
        }

        // This call continues the load chain, so UpdateCompletionData also triggers a fresh
        // player-details request.
        GamesparksManager.instance.GetPlayerDetails(OnPlayerDetailsReceived);
    }

    public int GetGatchaUses()
    {
        return data.gatchaUses;
    }

    public int GetCurrentRegion()
    {
        return data.currentRegion;
    }

    public void SetCurrentRegion(int currentRegion)
    {
        data.currentRegion = currentRegion;

        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("SET_REGION")
            .SetEventAttribute("region", currentRegion)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.Log("Error when trying to set region: " + response.Errors.JSON);
                }
            });
    }

    public LocalSpecialEventData GetLocalSpecialEventData()
    {
        return data.currentLocalSpecialEvent;
    }

    public void SetLocalSpecialEventData(LocalSpecialEventData localSpecialEventData)
    {
        data.currentLocalSpecialEvent = localSpecialEventData;

        new GameSparks.Api.Requests.LogEventRequest()
        .SetEventKey("UPDATE_LOCAL_SPECIAL_EVENT")
        .SetEventAttribute("event", JsonUtility.ToJson(localSpecialEventData))
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log("Error when trying to update local special event: " + response.Errors.JSON);
            }
        });
    }

    public CoopSaveData GetCoopSaveData()
    {
        return data.coopSaveData;
    }

    [EasyButtons.Button(EasyButtons.ButtonMode.AlwaysEnabled)]
    public void DeleteData()
    {
        // Clears only PlayerPrefs, such as saved scores and telemetry flags, and leaves the
        // in-memory data and server state unchanged.
        PlayerPrefs.DeleteAll();
    }

    void OnPlayerDetailsReceived(GameSparks.Api.Responses.AccountDetailsResponse response)
    {
        if (response.HasErrors)
        {
            Debug.Log("Error when trying to get player details: " + response.Errors.JSON);
            return;
        }

        // If either lookup yields no value, .Value throws and IsRuntimeDataInitialised is not set.
        data.ultraEnabled = response.ScriptData.GetBoolean("ultraEnabled").Value;
        data.currentRegion = response.ScriptData.GetInt("currentRegion").Value;
        data.gatchaUses = (int)response.Currencies.GetInt("GATCHA");

        // The special event is optional, and when it is absent the previously held value is kept.
        if (response.ScriptData.GetGSData("localSpecialEvent") != null)
        {
            data.currentLocalSpecialEvent = (LocalSpecialEventData)GamesparksManager.GSDataToObject(typeof(LocalSpecialEventData), response.ScriptData.GetGSData("localSpecialEvent"));
        }

        IsRuntimeDataInitialised = true;
    }

    /// <summary>
    /// This setter is local only and sends no request, unlike the other setters here.
    /// </summary>
    public void SetGatchaUses(int amount)
    {
        data.gatchaUses = amount;
    }

    /// <summary>
    /// This reuses the load path, so it replaces all three star dictionaries and then refetches
    /// player details.
    /// </summary>
    public void UpdateCompletionData(CompletionStarsData data)
    {
        OnStarsReceived(data);        
    }
}
