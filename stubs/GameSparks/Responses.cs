// Stands in for the GameSparks SDK's responses (GameSparks.Api.Responses), filled by the in-process server stand-in.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class GSResponse
    {
        // Null when the request succeeded; else the fields in error with their reasons.
        public GSData Errors { get; internal set; }
        public bool HasErrors { get { return Errors != null; } }
        public GSData ScriptData { get; internal set; } = new GSData();
    }

    public class LogEventResponse : GSResponse { }

    public class AnalyticsResponse : GSResponse { }

    public class AuthenticationResponse : GSResponse
    {
        public bool? NewPlayer { get; internal set; }
        public string UserId { get; internal set; }
    }

    public class AccountDetailsResponse : GSResponse
    {
        public GSData Currencies { get; internal set; }
        public string UserId { get; internal set; }
        public GSData ExternalIds { get; internal set; }
    }

    public class LeaderboardDataResponse : GSResponse
    {
        public IEnumerable<_LeaderboardData> Data { get; internal set; }

        public class _LeaderboardData
        {
            // The entry as the server holds it: userId, userName, externalIds and the score fields (SCORE).
            public IDictionary<string, object> JSONData { get; internal set; }

            GSData Entry { get { return new GSData(JSONData); } }

            public string UserName { get { return Entry.GetString("userName"); } }
            public string UserId { get { return Entry.GetString("userId"); } }
            public GSData ExternalIds { get { return Entry.GetGSData("externalIds") ?? new GSData(); } }

            public long? GetNumberValue(string name)
            {
                return Entry.GetLong(name);
            }
        }
    }
}
