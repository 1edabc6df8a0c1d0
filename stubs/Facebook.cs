// Stands in for the Facebook SDK (Facebook.Unity), a sign-in service: Init succeeds, login succeeds at once as one local user
// (env FB_USER_ID / FB_USER_NAME, else an id made from the device id and the machine's user name), app events are printed,
// and the graph answers "/<id>/picture" queries with a picture URL (WWW turns it into a blank texture, no network).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// onHideUnity is never called here, whereas the SDK calls it when its own interface covers
        /// the game.
        /// </summary>
        public static void Init(Action onInitComplete = null, Action<bool> onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook: app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, Action<ILoginResult> callback = null)
        {
            // No login dialog is shown and Cancelled is never set, unlike the SDK, where the
            // player can cancel the login.
            var result = new Result();
            if (!IsInitialized)
            {
                result.Error = "Facebook SDK is not initialised";
            }
            else
            {
                var userId = Environment.GetEnvironmentVariable("FB_USER_ID");
                if (string.IsNullOrEmpty(userId))
                    userId = "10" + ((uint)SystemInfo.deviceUniqueIdentifier.Aggregate(17, (h, c) => h * 31 + c)).ToString("D10");
                var name = Environment.GetEnvironmentVariable("FB_USER_NAME");
                if (string.IsNullOrEmpty(name)) name = Environment.UserName;

                AccessToken.CurrentAccessToken = new AccessToken
                {
                    UserId = userId,
                    TokenString = "local|" + userId + "|" + name,
                    Permissions = (permissions ?? Enumerable.Empty<string>()).ToList()
                };
            }
            if (callback != null) callback(result);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // valueToSum is left out of the log, and nothing reaches Facebook, as the SDK's app
            // events do.
            Debug.Log("Facebook app event: " + logEvent + (parameters == null ? "" : " " + JsonConvert.SerializeObject(parameters)));
        }

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback = null)
        {
            var result = new Result();
            var path = query.Split('?')[0].Trim('/').Split('/');
            if (!IsLoggedIn)
            {
                result.Error = "Not logged in";
            }
            else if (method == HttpMethod.GET && path.Length == 2 && path[1] == "picture")
            {
                var parameters = query.Contains("?") ? query.Substring(query.IndexOf('?') + 1) : "";
                result.ResultDictionary["data"] = new Dictionary<string, object> { { "url", "https://graph.facebook.com/" + path[0] + "/picture?" + parameters } };
            }
            else
            {
                // Any other query fails here, where the SDK would send it on to the Graph API.
                result.Error = "Unsupported graph query: " + method + " " + query;
            }
            if (callback != null) callback(result);
        }
    }
}
