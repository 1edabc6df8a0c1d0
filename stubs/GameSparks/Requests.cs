// Stands in for the GameSparks SDK's requests (GameSparks.Api.Requests): each Send hands the request to the in-process
// server stand-in (Server.cs) and delivers its response to the callback at once.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Api.Requests
{
    public class DeviceAuthenticationRequest
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;

        public DeviceAuthenticationRequest SetDeviceId(string id) { deviceId = id; return this; }

        public void Send(Action<AuthenticationResponse> callback)
        {
            // The response is made in the same call, unlike the GameSparks SDK, which sends the
            // request to the online service and runs the callback later when the reply arrives. So
            // here the callback has already run when Send returns, and the code after Send sees
            // its effects.
            var response = Server.DeviceAuthentication(deviceId);
            if (callback != null) callback(response);
        }
    }

    public class FacebookConnectRequest
    {
        string accessToken;
        bool doNotLinkToCurrentPlayer;
        bool switchIfPossible;

        public FacebookConnectRequest SetAccessToken(string token) { accessToken = token; return this; }
        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool value) { doNotLinkToCurrentPlayer = value; return this; }
        public FacebookConnectRequest SetSwitchIfPossible(bool value) { switchIfPossible = value; return this; }

        public void Send(Action<AuthenticationResponse> callback)
        {
            var response = Server.FacebookConnect(accessToken, doNotLinkToCurrentPlayer, switchIfPossible);
            if (callback != null) callback(response);
        }
    }

    public class AccountDetailsRequest
    {
        public void Send(Action<AccountDetailsResponse> callback)
        {
            var response = Server.AccountDetails();
            if (callback != null) callback(response);
        }
    }

    public class LogEventRequest
    {
        string eventKey;
        readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public LogEventRequest SetEventKey(string key) { eventKey = key; return this; }
        public LogEventRequest SetEventAttribute(string name, string value) { attributes[name] = value; return this; }
        public LogEventRequest SetEventAttribute(string name, long value) { attributes[name] = value; return this; }

        public void Send(Action<LogEventResponse> callback)
        {
            var response = Server.LogEvent(eventKey, attributes);
            if (callback != null) callback(response);
        }
    }

    public class AnalyticsRequest
    {
        string key;
        GSData data;

        public AnalyticsRequest SetKey(string value) { key = value; return this; }
        public AnalyticsRequest SetData(GSData value) { data = value; return this; }

        public void Send(Action<AnalyticsResponse> callback)
        {
            var response = Server.Analytics(key, data);
            if (callback != null) callback(response);
        }
    }

    public class LeaderboardDataRequest
    {
        string shortCode;
        long entryCount = 10;

        public LeaderboardDataRequest SetLeaderboardShortCode(string value) { shortCode = value; return this; }
        public LeaderboardDataRequest SetEntryCount(long value) { entryCount = value; return this; }

        public void Send(Action<LeaderboardDataResponse> callback)
        {
            var response = Server.LeaderboardData(shortCode, entryCount);
            if (callback != null) callback(response);
        }
    }
}
