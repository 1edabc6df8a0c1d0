/*
 * Keeps a persistent object that starts the Facebook SDK, logs the player in with read permissions
 * and hands the access token to GameSparks to authenticate. Login stores an optional one-shot
 * callback, ReadCallback reports the Facebook result to it and sends the connect request, and the
 * GameSparks response then records the user ID and marks the player logged in. Profile pictures
 * are cached per ID: the Graph API returns an image URL and a coroutine downloads it. The
 * callbacks dictionary lets concurrent requests for one ID share a single download.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour
{
    public static string LOGIN_PLAYER_PREFS_KEY = "HasLoggedInWithFB";

    public static FacebookManager instance;

    public string userID;
    public string facebookID;
    
    public bool isLoggedIn;

    /// <summary>
    /// Finished sprites keyed by ID; entries are never removed, so later requests are answered at
    /// once.
    /// </summary>
    Dictionary<string, Sprite> profilePictures = new Dictionary<string, Sprite>();
    /// <summary>
    /// An entry exists only while a fetch for that ID is in flight, which is how duplicate requests
    /// are detected.
    /// </summary>
    Dictionary<string, List<System.Action<Sprite>>> callbacks = new Dictionary<string, List<System.Action<Sprite>>>();

    System.Action<bool> loginCallback;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The most recently awakened object becomes the instance.
        instance = this;
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // The SDK is already initialised, so Init is skipped.
            FB.ActivateApp();
        }
    }

    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            Debug.Log("Initialised Facebook API");
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public void Login(System.Action<bool> callback)
    {
        // Only one pending callback is kept; a second call before the first completes replaces it.
        loginCallback = callback;
        Login();
    }

    public void Login()
    {
        if (FB.IsInitialized)
        {
            var permissions = new List<string>() { "public_profile", "email", "user_friends"};
            FB.LogInWithReadPermissions(permissions, ReadCallback);

            // Prevent spamming the facebook api
            if (UIManager.instance != null && UIManager.instance.facebookLogin != null)
            {
                UIManager.instance.facebookLogin.loginButton.interactable = false;
            }
        }
        else
        {
            // This only starts initialisation; Login must be called again, and a stored callback
            // stays pending until a later ReadCallback.
            FB.Init(InitCallback, OnHideUnity);
        }
    }

    void ReadCallback(ILoginResult result)
    {
        // Checks FB.IsLoggedIn rather than the result, so a failed attempt with an existing
        // session still counts as success.
        if (FB.IsLoggedIn)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            Debug.Log("Facebook Logged in: " + token.UserId);
            facebookID = token.UserId;

            foreach (var perm in token.Permissions)
            {
                Debug.Log("--" + perm);
            }

            new FacebookConnectRequest()
                .SetAccessToken(AccessToken.CurrentAccessToken.TokenString)
                .SetDoNotLinkToCurrentPlayer(false)
                .SetSwitchIfPossible(true)
                .Send(GameSparksFacebookAuthResponse);

            // Success is reported here, before GameSparks has answered.
            if (loginCallback != null)
            {
                loginCallback.Invoke(true);
                loginCallback = null;
            }
        }
        else
        {
            Debug.Log("User cancelled Facebook login");

            if (loginCallback != null)
            {
                loginCallback.Invoke(false);
                loginCallback = null;
            }
            else if (UIManager.instance != null)
            {
                UIManager.instance.facebookLogin.loginButton.interactable = true;
                UIManager.instance.facebookLogin.SetState(true);
            }
        }
    }

    void GameSparksFacebookAuthResponse(AuthenticationResponse response)
    {
        if (!response.HasErrors)
        {
            Debug.Log("GameSparks Authenticated With Facebook");

            userID = response.UserId;

            OnSuccessfulGSAuth();
        }
        else
        {
            Debug.LogWarning(response.Errors.JSON);

            if (UIManager.instance != null && UIManager.instance.facebookLogin != null)
            {
                UIManager.instance.facebookLogin.loginButton.interactable = true;
                UIManager.instance.facebookLogin.SetState(true);
            }
        }
    }

    public void OnSuccessfulGSAuth()
    {
        isLoggedIn = true;
        PlayerPrefs.SetInt(LOGIN_PLAYER_PREFS_KEY, 3);
        // Saved immediately rather than waiting for PlayerPrefs to be written later.
        PlayerPrefs.Save();
        GamesparksManager.instance.LoadProfile(false);

        if (UIManager.instance != null)
        {
            UIManager.instance.facebookLogin.loginButton.interactable = true;
            UIManager.instance.facebookLogin.SetState(false);
        }
    }

    public void GetProfilePicture(string id, System.Action<Sprite> callback)
    {
        if (id == null)
        {
            // A null id returns without ever calling the callback.
            return;
        }

        if (profilePictures.ContainsKey(id))
        {
            callback(profilePictures[id]);
        }
        else
        {
            if (callbacks.ContainsKey(id))
            {
                callbacks[id].Add(callback);
                // A fetch is already running, so this callback just waits for it.
                return;
            }

            callbacks.Add(id, new List<System.Action<Sprite>>() { callback });

            // Access the graph for the facebook picture
            FB.API("/" + id + "/picture?redirect=false&type=square&height=128&width=128", HttpMethod.GET, delegate (IGraphResult result)
            {
                // With redirect=false the Graph reply is JSON holding data.url instead of the
                // image itself.
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                {
                    IDictionary data = (result.ResultDictionary["data"]) as IDictionary;
                    string url = (string)data["url"];

                    StartCoroutine(FetchProfilePic(url, id));
                }
                else
                {
                    Debug.Log(result.Error);
                    // Queued callbacks are dropped uncalled; removing the entry lets a later
                    // request retry.
                    callbacks.Remove(id);
                }
            });
        }
    }

    IEnumerator FetchProfilePic(string url, string id)
    {
        WWW www = new WWW(url);
        yield return www;
        Texture2D tex = www.texture;

        if (!string.IsNullOrEmpty(www.error) || tex == null)
        {
            Debug.LogWarning("No Profile picture found");
            // As with a Graph error, waiting callbacks are discarded and a retry becomes possible.
            callbacks.Remove(id);
            yield break;
        }

        // The sprite covers the whole texture, e.g. 0,0 to 128,128, with its pivot at the
        // bottom-left corner.
        profilePictures.Add(id, Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2()));

        foreach (System.Action<Sprite> callback in callbacks[id])
        {
            callback(profilePictures[id]);
        }

        // The cached sprite now answers future requests, so the waiting list is no longer needed.
        callbacks.Remove(id);
    }

}
