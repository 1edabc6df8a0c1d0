// Stands in for the engine's analytics service (UnityEngine.Analytics): each event is printed to standard output.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Only two results exist here; the engine's also include NotInitialized and AnalyticsDisabled,
    /// which these calls never report.
    /// </summary>
    public enum AnalyticsResult { Ok, InvalidData }

    public static class Analytics
    {
        static string userId;

        public static AnalyticsResult SetUserId(string id)
        {
            userId = id;
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
            string data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(x => x.Key + ": " + x.Value)) + "}";
            System.Console.WriteLine("[Analytics] " + customEventName + data + (userId != null ? " user " + userId : ""));
            return AnalyticsResult.Ok;
        }
    }
}
