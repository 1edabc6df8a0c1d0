/*
 * Holds the telemetry switches and the REST record fields in a Unity asset loaded from Resources
 * under "TelemetryInfo". Everything else reads them through static properties that resolve
 * Instance on every access. When no asset exists, a hidden in-memory instance with the field
 * defaults is used instead, and a warning is logged.
 */
using UnityEngine;

namespace Telemetry
{
    public class TelemetrySettings : ScriptableObject
    {
        #region Private Variables

        [Header("Enabled Telemetry")]
        [SerializeField]
        [Tooltip("Enable sending telemetry to Unity analytics. NOTE: you must have turned this on via the \"Services\" window.")]
        private bool unityAnalytics = true;

        [SerializeField]
        [Tooltip("Enable sending telemetry to our in house analytics.")]
        private bool dratanoTelemetry;

        [SerializeField]
        [Tooltip("Enable sending telemetry to our in house analytics.")]
        private bool gameSparksTelemetry = true;

        [SerializeField]
        [Tooltip("Enable sending telemetry to our in house analytics.")]
        private bool facebookTelemetry = true;

        [SerializeField]
        [Tooltip("Include a unique user ID as the first parameter for every telemetry event.")]
        private bool includeUID = true;

        [Header("Dratano Telemetry Settings")]
        [SerializeField]
        [Tooltip("URL to send Dratano Telemetry. Change this if teh location of the flume server changes.")]
        private string telemetryURL = "http://telemetry-server.example:4120";

        [SerializeField]
        private string telemetrySource = "NPD";

        [SerializeField]
        private string telemetryEnvironment = "test";

        [Header("General Settings")]
        [SerializeField]
        [Tooltip("When set to true, telemetry will be sent when playing the game in editor. When set to false telemetry will simply be output to the console.")]
        private bool sendFromEditor;

        [SerializeField]
        [Tooltip("Enable logging of events to the debug console.")]
        private bool enableLogging;

        /// <summary>
        /// Set by the first Instance read and returned by every later one.
        /// </summary>
        private static TelemetrySettings instance;
        #endregion

        #region Public Facing Properties

        /// <summary>
        /// Whether or not to use sent telemetry to unity analytics.
        /// </summary>
        public static bool UnityAnalyticsEnabled
        {
            // Like every getter below, this reads through Instance, so changes to the loaded asset
            // are seen on the next read.
            get { return Instance.unityAnalytics; }
        }

        /// <summary>
        /// Whether or not to use sent telemetry to dratano analytics.
        /// </summary>
        public static bool DratanoTelemetryEnabled
        {
            get { return Instance.dratanoTelemetry; }
        }

        /// <summary>
        /// Whether or not to use sent telemetry to Game Sparks analytics.
        /// </summary>
        public static bool GSTelemetryEnabled
        {
            get { return Instance.gameSparksTelemetry; }
        }

        /// <summary>
        /// Whether or not to use sent telemetry to Facebook analytics.
        /// </summary>
        public static bool FacebookTelemetryEnabled
        {
            get { return Instance.facebookTelemetry; }
        }

        /// <summary>
        /// Whether or not to allow sending of telemetry from within unity editor.
        /// </summary>
        public static bool SendFromEditor
        {
            get { return Instance.sendFromEditor; }
        }

        /// <summary>
        /// Whether or not to include the uid as the first payload parameter.
        /// </summary>
        public static bool IncludeUID
        {
            get { return Instance.includeUID; }
        }

        /// <summary>
        /// Whether or not to enable output to debug log.
        /// </summary>
        public static bool EnableLogging
        {
            get { return Instance.enableLogging; }
        }

        /// <summary>
        /// Server URL.
        /// </summary>
        public static string URL
        {
            get { return Instance.telemetryURL; }
        }

        /// <summary>
        /// Source of telemetry.
        /// </summary>
        public static string TelemetrySource
        {
            get { return Instance.telemetrySource; }
        }

        /// <summary>
        /// Telemetry environment.
        /// </summary>
        public static string TelemetryEnvironment
        {
            get { return Instance.telemetryEnvironment; }
        }
        #endregion

        #region Private Methods

        private static TelemetrySettings Instance
        {
            get
            {
                // The asset, or the temporary instance, is loaded on the first access and then
                // returned from the field.
                if (instance)
                {
                    return instance;
                }

                instance = Resources.Load<TelemetrySettings>("TelemetryInfo");

                if (instance)
                {
                    return instance;
                }

                Debug.LogWarning("No TelemetrySettings set up! Using temporary info");

                // When the asset is missing, a new default instance is created once and the warning
                // is logged once.
                instance = CreateInstance<TelemetrySettings>();

                // HideAndDontSave keeps the temporary instance out of the hierarchy and out of
                // saved data, and stops it from being unloaded with scenes.
                instance.hideFlags = HideFlags.HideAndDontSave;

                return instance;
            }
        }
        #endregion
    }
}
