using System;
using System.Linq;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// The game's link to the server: signs the device in, and loads and stores the player's runtime data by key.
/// </summary>
public class GamesparksManager : MonoBehaviour
{
    public static GamesparksManager instance;

    // True for a player the server made on this start; SessionManager then begins with the intro run
    public bool treatAsNewPlayer;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        // The session reads treatAsNewPlayer in its Start, so the device signs in now
        new DeviceAuthenticationRequest().Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.LogWarning("Error when trying to authenticate the device: " + response.Errors.JSON);
                return;
            }

            Debug.Log("GameSparks Authenticated: " + response.UserId);
            treatAsNewPlayer = response.NewPlayer == true;
        });
    }

    void Start()
    {
        // Every fetcher in the scene is awake by now
        if (GS.Authenticated)
        {
            GetAllRuntimeData();
        }
    }

    /// <summary>
    /// Loads the profile of the player signed in now (after a Facebook login the server may have switched to the player linked to it).
    /// newPlayer: whether the game treats that player as new (the intro run and the login offer after it).
    /// </summary>
    public void LoadProfile(bool newPlayer)
    {
        treatAsNewPlayer = newPlayer;
        GetAllRuntimeData();
    }

    public void GetAllRuntimeData()
    {
        foreach (var fetcher in FindObjectsOfType<MonoBehaviour>().OfType<IGamesparksRuntimeDataFetcher>())
        {
            fetcher.InitialiseRuntimeData();
        }
    }

    public void GetPlayerDetails(Action<AccountDetailsResponse> callback)
    {
        new AccountDetailsRequest().Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.LogWarning("Error when trying to get player details: " + response.Errors.JSON);
            }

            callback(response);
        });
    }

    public void GetRuntimeData<T>(string key, Action<T> callback)
    {
        new LogEventRequest()
            .SetEventKey("GET_RUNTIME_DATA")
            .SetEventAttribute("key", key)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.LogWarning("Error when trying to get runtime data " + key + ": " + response.Errors.JSON);
                    return;
                }

                callback((T)GSDataToObject(typeof(T), response.ScriptData.GetGSData("data") ?? new GSData()));
            });
    }

    public void SetRuntimeData(string key, object value)
    {
        new LogEventRequest()
            .SetEventKey("SET_RUNTIME_DATA")
            .SetEventAttribute("key", key)
            .SetEventAttribute("data", JsonUtility.ToJson(value))
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.LogWarning("Error when trying to set runtime data " + key + ": " + response.Errors.JSON);
                }
            });
    }

    public static object GSDataToObject(Type type, GSData data)
    {
        return JsonUtility.FromJson(data.JSON, type);
    }
}
