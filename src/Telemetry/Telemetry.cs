/*
 * Fans one analytics event out to up to four destinations. Every SendTelemetry overload ends in
 * the TelemetryEvent overload. That overload first builds the JSON record through
 * TelemetryJsonBuilder, then checks each enable flag in TelemetrySettings in a fixed order: Unity
 * Analytics, the REST record, GameSparks, then Facebook. Each destination reads eventName and
 * payloadValues from the same event object, and a null or empty payload makes it send the event
 * name alone. Debug output goes through LogDebugMessage, so nothing is printed unless logging is
 * turned on in the settings.
 */
using GameSparks.Api.Requests;
using RestSharp;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace Telemetry
{
    public class Telemetry
    {
        /// <summary>
        /// Send an event to all third parties specified in the TelemetrySettings file.
        /// </summary>
        /// <param name="eventName">The name of the event.</param>
        /// <param name="version">The version of the event, useful if certain payload keys change.</param>
        public static void SendTelemetry(string eventName, string version)
        {
            // A fresh runtime instance is created on each call rather than loading an asset.
            // payloadValues stays null here, so every destination takes its name-only branch.
            TelemetryEvent telemetryEvent = ScriptableObject.CreateInstance<TelemetryEvent>();

            telemetryEvent.eventName = eventName;
            telemetryEvent.version = version;

            SendTelemetry(telemetryEvent);
        }

        /// <summary>
        /// Send an event to all third parties specified in the TelemetrySettings file.
        /// </summary>
        /// <param name="eventName">The name of the event.</param>
        /// <param name="version">The version of the event, useful if certain payload keys change.</param>
        /// <param name="payloadValues">The custom payload values.</param>
        public static void SendTelemetry(string eventName, string version, IDictionary<string, object> payloadValues)
        {
            TelemetryEvent telemetryEvent = ScriptableObject.CreateInstance<TelemetryEvent>();

            telemetryEvent.eventName = eventName;
            telemetryEvent.version = version;
            // Only the reference is stored, so the caller's dictionary is the one that reaches the
            // JSON builder and every destination.
            telemetryEvent.payloadValues = payloadValues;

            SendTelemetry(telemetryEvent);
        }

        /// <summary>
        /// Send an event to all third parties specified in the TelemetrySettings file.
        /// </summary>
        /// <param name="telemetryEvent">Event you would like to send.</param>
        public static void SendTelemetry(TelemetryEvent telemetryEvent)
        {
            // The JSON is built before any flag is checked. The timestamp and, when IncludeUID is
            // set, the UID lookup therefore happen even when the REST destination is off, and a
            // first run may create and save the UID at this point.
            JsonObject json = TelemetryJsonBuilder.BuildJson(telemetryEvent);

            // Each flag read goes through TelemetrySettings.Instance, which looks the settings asset
            // up in Resources on the first read only.
            if (TelemetrySettings.UnityAnalyticsEnabled)
            {
                SendUnityTelemetry(telemetryEvent);
            }

            if (TelemetrySettings.DratanoTelemetryEnabled)
            {
                SendDratanoTelemetry(json);
            }

            if (TelemetrySettings.GSTelemetryEnabled)
            {
                SendGSTelemetry(telemetryEvent);
            }

            if (TelemetrySettings.FacebookTelemetryEnabled)
            {
                SendFacebookTelemetry(telemetryEvent);
            }
        }

        // Just logs the telemetry to console.
        private static void LogDebugTelemetry(JsonObject json)
        {
            LogDebugMessage("TELEMETRY:" + json);
        }

        /// <summary>
        /// Creates the RestRequest for the event.
        /// </summary>
        /// <param name="json">Event json to be sent.</param>
        private static void SendDratanoTelemetry(JsonObject json)
        {
            LogDebugMessage("Sending Dratano Telemetry to " + TelemetrySettings.URL);
            RestRequest request = BuildRestRequest(json);
            new RestClient(TelemetrySettings.URL).ExecuteAsync(request, OnTelemetryResponseReceived);
        }

        /// <summary>
        /// Only a transport-level ResponseStatus.Error is reported, and through Debug.LogError, so
        /// it shows regardless of the logging setting. Any other status is printed as received
        /// content, and only when logging is enabled.
        /// </summary>
        private static void OnTelemetryResponseReceived(IRestResponse response)
        {
            // If there was a proper error, output it.
            if (response.ResponseStatus == ResponseStatus.Error)
            {
                Debug.LogError(response.ErrorMessage);
                return;
            }

            LogDebugMessage("Dratano Telemetry Received: " + response.Content);
        }
        
        /// <summary>
        /// Creates a REST request with the data.
        /// </summary>
        /// <param name="json">Event json to be sent.</param>
        /// <returns>RestRequest.</returns>
        private static RestRequest BuildRestRequest(JsonObject json)
        {
            RestRequest request = new RestRequest(Method.POST)
            {
                RequestFormat = DataFormat.Json
            };

            // The single event is wrapped in a list so that the body serializes as a JSON array
            // holding one object.
            var list = new List<JsonObject>() { json };
            request.AddBody(list);

            return request;
        }

        private static void SendUnityTelemetry(TelemetryEvent telemetryEvent)
        {
            LogDebugMessage("Unity Telemetry");

            // The persisted UID is applied again before every event, so Unity Analytics attributes
            // events to the same id across sessions.
            Analytics.SetUserId(UIDGenerator.GetUID());

            var paylodValues = telemetryEvent.payloadValues;
            // Null and empty payloads both fall back to the name-only overload.
            if (paylodValues != null && paylodValues.Count > 0)
            {
                Analytics.CustomEvent(telemetryEvent.eventName, paylodValues);
            }
            else
            {
                Analytics.CustomEvent(telemetryEvent.eventName);
            }
        }

        // Only logs a message if logging is enabled.
        private static void LogDebugMessage(string message)
        {
            if (TelemetrySettings.EnableLogging)
            {
                Debug.Log(message);
            }
        }

        private static void SendGSTelemetry(TelemetryEvent telemetryEvent)
        {
            LogDebugMessage("Sending GS Telemetry");

            // The GameSparks key is the event name alone; the event version is not passed to this
            // destination.
            var gsEvent = new AnalyticsRequest().SetKey(telemetryEvent.eventName);
            var payloadValues = telemetryEvent.payloadValues;
            if (payloadValues != null && payloadValues.Count > 0)
            {
                gsEvent.SetData(new GameSparks.Core.GSObject(payloadValues));
            }

            // The callback runs when the response arrives. Errors go through LogDebugMessage, so
            // they are only visible when logging is enabled.
            gsEvent.Send(response =>
            {
                if (response.HasErrors)
                {
                    LogDebugMessage(response.Errors.JSON);
                }
                else
                {
                    LogDebugMessage("GS Telemetry Received: " + telemetryEvent.eventName);
                }
            });
        }

        private static void SendFacebookTelemetry(TelemetryEvent telemetryEvent)
        {
            LogDebugMessage("FB Telemetry");

            var payloadValues = telemetryEvent.payloadValues;
            if (payloadValues != null && payloadValues.Count > 0)
            {
                // The payload becomes the Facebook event parameters. The cast requires the
                // caller's dictionary to actually be a Dictionary<string, object>.
                Facebook.Unity.FB.LogAppEvent(telemetryEvent.eventName, parameters: (Dictionary<string, object>)payloadValues);
            }
            else
            {
                Facebook.Unity.FB.LogAppEvent(telemetryEvent.eventName);
            }
        }
    }
}
