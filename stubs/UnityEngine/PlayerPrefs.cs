// Stands in for the Unity engine's PlayerPrefs, Application and SystemInfo: the player's data folder is the environment variable
// PERSISTENT_DATA_PATH, else ~/.local/share/game-standin; PlayerPrefs live in playerprefs.json there, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Platform, system language, data folder, device id and PlayerPrefs with no engine behind
    /// them: platform is always LinuxPlayer here, unlike Unity, which reports the platform the
    /// player runs on. PlayerPrefs keeps one dictionary read from the JSON file and reads it again
    /// when the data folder path changes; ints are stored as longs because Json.NET reads whole
    /// numbers back as long. Unlike Unity, which writes PlayerPrefs at Save or on quit, every Set,
    /// DeleteKey and DeleteAll here writes the file at once.
    /// </summary>
    public enum RuntimePlatform { LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-standin");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        // The language of the machine's culture.
        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                while (!culture.Parent.Equals(CultureInfo.InvariantCulture) && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }
    }

    public static class SystemInfo
    {
        // Made once per data folder and kept there, so it survives a relaunch.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string PrefsFile { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        // Read again when the data folder changes.
        static Dictionary<string, object> Values
        {
            get
            {
                var file = PrefsFile;
                if (values == null || file != loadedFrom)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : null;
                    values = values ?? new Dictionary<string, object>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) && value is long number ? (int)number : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var value) && value is string text ? text : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, (long)value); }

        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() { File.WriteAllText(PrefsFile, JsonConvert.SerializeObject(Values, Formatting.Indented)); }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }
    }
}
