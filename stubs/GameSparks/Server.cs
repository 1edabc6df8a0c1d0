// Stands in for the GameSparks server, in process. Each player's record is the file <persistentDataPath>/gamesparks/<playerId>.json
// (userId, displayName, externalIds, scriptData, currencies, runtime data by key); what players share (device -> player,
// Facebook id -> player, leaderboards) is <persistentDataPath>/gamesparks/server.json. The game's definitions fetched as
// runtime data are the files Resources/server/<key>.json shipped beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameSparks
{
    internal static class Server
    {
        const string HIGHSCORE_LEADERBOARD = "RUN_HIGHSCORE.LEVEL_ID.";

        // The session: the player signed in and the device it signed in from.
        static string playerId;
        static string deviceId;

        // An answer to a request that misses something: the field and the reason, as the server reports them.
        class RequestError : Exception
        {
            public readonly string field, reason;
            public RequestError(string field, string reason) { this.field = field; this.reason = reason; }
        }

        static string Folder
        {
            get
            {
                var folder = Path.Combine(Application.persistentDataPath, "gamesparks");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        static JObject Load(string file)
        {
            var path = Path.Combine(Folder, file);
            return File.Exists(path) ? (JObject)Parse(File.ReadAllText(path)) : new JObject();
        }

        static void Save(string file, JObject data)
        {
            File.WriteAllText(Path.Combine(Folder, file), data.ToString());
        }

        static JObject LoadPlayer(string id) { return Load(id + ".json"); }
        static void SavePlayer(JObject player) { Save((string)player["userId"] + ".json", player); }

        static JObject Section(JObject parent, string name)
        {
            var section = parent[name] as JObject;
            if (section == null)
            {
                section = new JObject();
                parent[name] = section;
            }
            return section;
        }

        // JSON to the plain values that GSData holds.
        static object Plain(JToken token)
        {
            switch (token)
            {
                case JObject obj: return obj.Properties().ToDictionary(x => x.Name, x => Plain(x.Value));
                case JArray array: return array.Select(Plain).ToList();
                case JValue value: return value.Value;
                default: return null;
            }
        }

        static GSData ToGSData(JObject obj) { return new GSData((IDictionary<string, object>)Plain(obj)); }

        static GSData Error(string field, string reason) { return new GSData(new Dictionary<string, object> { { field, reason } }); }

        static object Value(Dictionary<string, object> attributes, string name)
        {
            object value;
            if (!attributes.TryGetValue(name, out value) || value == null) throw new RequestError(name, "REQUIRED");
            return value;
        }

        static string Text(Dictionary<string, object> attributes, string name)
        {
            return Convert.ToString(Value(attributes, name), System.Globalization.CultureInfo.InvariantCulture);
        }

        // An attribute as JSON: strings that hold JSON (JsonUtility.ToJson, "true", numbers) are parsed.
        static JToken Json(Dictionary<string, object> attributes, string name)
        {
            var value = Value(attributes, name);
            var text = value as string;
            if (text == null) return JToken.FromObject(value);
            try { return Parse(text); }
            catch (JsonReaderException) { return new JValue(text); }
        }

        static JObject NewPlayer()
        {
            var player = new JObject
            {
                ["userId"] = Guid.NewGuid().ToString("N").Substring(0, 24),
                ["displayName"] = null,
                ["externalIds"] = new JObject(),
                ["scriptData"] = new JObject { ["ultraEnabled"] = false, ["currentRegion"] = 0 },
                ["currencies"] = new JObject { ["GATCHA"] = 0 },
                ["runtime"] = new JObject()
            };
            SavePlayer(player);
            return player;
        }

        static AuthenticationResponse SignIn(JObject player, bool isNew)
        {
            playerId = (string)player["userId"];
            GS.Authenticated = true;
            return new AuthenticationResponse
            {
                NewPlayer = isNew,
                UserId = playerId
            };
        }

        internal static AuthenticationResponse DeviceAuthentication(string device)
        {
            if (string.IsNullOrEmpty(device)) return new AuthenticationResponse { Errors = Error("deviceId", "REQUIRED") };

            var shared = Load("server.json");
            var devices = Section(shared, "devices");
            var id = (string)devices[device];
            var player = id == null ? null : LoadPlayer(id);
            var isNew = player == null || player["userId"] == null;
            if (isNew)
            {
                player = NewPlayer();
                devices[device] = player["userId"];
                Save("server.json", shared);
            }
            deviceId = device;
            return SignIn(player, isNew);
        }

        // The Facebook stand-in's token is "local|<facebook id>|<name>".
        internal static AuthenticationResponse FacebookConnect(string accessToken, bool doNotLinkToCurrentPlayer, bool switchIfPossible)
        {
            // Only the token's shape is checked here, whereas the real server verifies the
            // Facebook access token with Facebook before it links or signs in a player.
            var parts = (accessToken ?? "").Split(new[] { '|' }, 3);
            if (parts.Length < 3 || parts[0] != "local" || parts[1] == "")
                return new AuthenticationResponse { Errors = Error("accessToken", "NOTACCEPTED") };
            string facebookId = parts[1], name = parts[2];

            var shared = Load("server.json");
            var linked = (string)Section(shared, "facebook")[facebookId];
            JObject player;
            var isNew = false;

            if (linked != null && linked != playerId)
            {
                if (!switchIfPossible) return new AuthenticationResponse { Errors = Error("accessToken", "ACCOUNT_ALREADY_LINKED") };
                player = LoadPlayer(linked);
            }
            else
            {
                isNew = linked == null && (doNotLinkToCurrentPlayer || playerId == null);
                player = isNew ? NewPlayer() : LoadPlayer(playerId);
                var previous = (string)Section(player, "externalIds")["FB"];
                if (previous != null && previous != facebookId) Section(shared, "facebook").Remove(previous);
                player["externalIds"]["FB"] = facebookId;
                player["displayName"] = name;
                SavePlayer(player);
                Section(shared, "facebook")[facebookId] = player["userId"];
            }

            // The device signs in to the player it switched to from now on.
            if (deviceId != null) Section(shared, "devices")[deviceId] = player["userId"];
            Save("server.json", shared);
            return SignIn(player, isNew);
        }

        static bool NotAuthenticated<T>(out T response) where T : GSResponse, new()
        {
            response = playerId == null ? new T { Errors = Error("authentication", "NOTAUTHORIZED") } : null;
            return response != null;
        }

        internal static AccountDetailsResponse AccountDetails()
        {
            AccountDetailsResponse response;
            if (NotAuthenticated(out response)) return response;

            var player = LoadPlayer(playerId);
            return new AccountDetailsResponse
            {
                UserId = playerId,
                ExternalIds = ToGSData(Section(player, "externalIds")),
                Currencies = ToGSData(Section(player, "currencies")),
                ScriptData = ToGSData(Section(player, "scriptData"))
            };
        }

        internal static AnalyticsResponse Analytics(string key, GSData data)
        {
            // The data is only written to the log and nothing is recorded, whereas the real server
            // stores analytics data.
            Debug.Log("GameSparks analytics: " + key + (data == null ? "" : " " + data.JSON));
            return key == null ? new AnalyticsResponse { Errors = Error("key", "REQUIRED") } : new AnalyticsResponse();
        }

        internal static LogEventResponse LogEvent(string eventKey, Dictionary<string, object> attributes)
        {
            LogEventResponse response;
            if (NotAuthenticated(out response)) return response;

            var player = LoadPlayer(playerId);
            var scriptData = new JObject();
            try
            {
                // The event keys and what each one does are fixed in this switch, whereas the real
                // server runs the Cloud Code that is configured for each event.
                switch (eventKey)
                {
                    case "GET_RUNTIME_DATA":
                        var key = Text(attributes, "key");
                        scriptData["data"] = Section(player, "runtime")[key] ?? Definition(key) ?? new JObject();
                        break;
                    case "SET_RUNTIME_DATA":
                        Section(player, "runtime")[Text(attributes, "key")] = Json(attributes, "data");
                        break;
                    case "SET_COMPLETION_STARS":
                        var stars = Section(Section(player, "runtime"), "completionStars");
                        var shortCode = Text(attributes, "shortCode");
                        foreach (var name in new[] { "starComplete", "starCombo", "starAllAlive" })
                            SetStar(Section(stars, name), shortCode, (int)Json(attributes, name));
                        break;
                    case "SET_REGION":
                        Section(player, "scriptData")["currentRegion"] = Json(attributes, "region");
                        break;
                    case "UPDATE_LOCAL_SPECIAL_EVENT":
                        Section(player, "scriptData")["localSpecialEvent"] = Json(attributes, "event");
                        break;
                    case "SET_SCRIPT_DATA":
                        Section(player, "scriptData")[Text(attributes, "name")] = Json(attributes, "value");
                        break;
                    case "SET_CURRENCY":
                        Section(player, "currencies")[Text(attributes, "name")] = (long)Json(attributes, "value");
                        break;
                    case "SUBMIT_RUN_HIGHSCORE":
                        SubmitScore(HIGHSCORE_LEADERBOARD + Text(attributes, "LEVEL_ID"), (long)Json(attributes, "SCORE"));
                        break;
                    default:
                        return new LogEventResponse { Errors = Error("eventKey", "INVALID") };
                }
            }
            catch (RequestError e)
            {
                return new LogEventResponse { Errors = Error(e.field, e.reason) };
            }
            catch (Exception e) when (e is InvalidCastException || e is ArgumentException || e is FormatException)
            {
                return new LogEventResponse { Errors = Error("attributes", "INVALID") };
            }

            SavePlayer(player);
            return new LogEventResponse { ScriptData = ToGSData(scriptData) };
        }

        static JToken Definition(string key)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "server", key + ".json");
            return File.Exists(path) ? Parse(File.ReadAllText(path)) : null;
        }

        // A star once earned (1) stays; a run seen for the first time keeps what it got. Each kind of star is a JSON object
        // from run short code to 0 or 1, as the game's StringIntDictionary reads it.
        static void SetStar(JObject stars, string shortCode, int value)
        {
            if (stars[shortCode] == null || value == 1) stars[shortCode] = value;
        }

        static void SubmitScore(string leaderboard, long score)
        {
            var shared = Load("server.json");
            var entries = Section(Section(shared, "leaderboards"), leaderboard);
            var best = (long?)entries[playerId];
            if (best == null || score > best)
            {
                entries[playerId] = score;
                Save("server.json", shared);
            }
        }

        internal static LeaderboardDataResponse LeaderboardData(string shortCode, long entryCount)
        {
            LeaderboardDataResponse response;
            if (NotAuthenticated(out response)) return response;
            if (string.IsNullOrEmpty(shortCode)) return new LeaderboardDataResponse { Errors = Error("leaderboardShortCode", "REQUIRED") };

            var entries = Section(Section(Load("server.json"), "leaderboards"), shortCode).Properties()
                .OrderByDescending(x => (long)x.Value).Take((int)Math.Max(0, entryCount));
            var data = entries.Select(entry =>
            {
                var player = LoadPlayer(entry.Name);
                var json = new JObject
                {
                    ["userId"] = entry.Name,
                    ["userName"] = player["displayName"],
                    ["externalIds"] = Section(player, "externalIds"),
                    ["SCORE"] = entry.Value
                };
                return new LeaderboardDataResponse._LeaderboardData { JSONData = (IDictionary<string, object>)Plain(json) };
            }).ToList();
            return new LeaderboardDataResponse { Data = data };
        }
    }
}
