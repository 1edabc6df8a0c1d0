/*
 * Supplies a per-device id persisted in PlayerPrefs under one key. The first call stores either
 * the device's unique identifier or a generated id, and later calls return the stored value
 * unchanged.
 */
using System;
using UnityEngine;

namespace Telemetry
{
    public static class UIDGenerator
    {
        private const string UID_KEY = "UID";

        public static string GetUID()
        {
            if (!PlayerPrefs.HasKey(UID_KEY))
            {
                GenerateUID();
            }
            
            return PlayerPrefs.GetString(UID_KEY);
        }

        private static void GenerateUID()
        {
            // Check to see if device id is set, use SystemInfo.deviceUniqueIdentifier if so.
            if (SystemInfo.deviceUniqueIdentifier != "n/a")
            {
                PlayerPrefs.SetString(UID_KEY, SystemInfo.deviceUniqueIdentifier);
                PlayerPrefs.Save();
                return;
            }
            
            GenerateCustomUID();
        }

        private static void GenerateCustomUID()
        {
            System.Random rand = new System.Random();

            DateTime origin = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            // Seconds elapsed since the fixed origin. Convert.ToInt32 rounds, so 4010.6 becomes
            // 4011 and is written as FAB.
            double timestamp = (DateTime.UtcNow - origin).TotalSeconds;

            // The result has the form language-platform-hexSeconds-hexRandom. The random part
            // ranges from 0 to 999,999,999, which takes up to eight hex digits.
            var uid = Application.systemLanguage + "-" + Application.platform.ToString() + "-" + string.Format("{0:X}", Convert.ToInt32(timestamp)) + "-" + string.Format("{0:X}", rand.Next(1000000000));

            Debug.Log("Generated Custom UID: " + uid);

            PlayerPrefs.SetString(UID_KEY, uid);
            PlayerPrefs.Save();
        }
    }
}
