/*
 * Turns an event into the record sent over REST. The record has a headers object with source,
 * environment, name and version. Its body is a string that repeats those fields as quoted,
 * comma-separated columns after a UTC timestamp. Source and environment come from
 * TelemetrySettings, and the optional UID comes from UIDGenerator.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Text;

namespace Telemetry
{
    /// <summary>
    /// Creates the telemetry json based upon the Telemetry Info file.
    /// </summary>
    internal class TelemetryJsonBuilder
    {
        #region Const Variables

        /// <summary>
        /// A 24-hour clock with milliseconds and no zone marker; the value formatted is always
        /// DateTime.UtcNow.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";
        /// <summary>
        /// Closes one quoted column, adds a comma and opens the next. Together with the single
        /// quotes written at the start and end of BuildPayload, this wraps every column in double
        /// quotes.
        /// </summary>
        private const string COLUMN_SEPARATOR = "\",\"";

        // Headers Json.
        private const string HEADERS = "headers";
        private const string HEADER_SOURCE = "eventprimarysource";
        private const string HEADER_ENVIRONMENT = "eventenv";
        private const string HEADER_NAME = "eventname";
        private const string HEADER_VERSION = "eventversion";

        // Body Json.
        private const string BODY = "body";

        #endregion
        /// <summary>
        /// Creates the json for the event: a headers object and a body holding the payload string.
        /// 
        /// Output should be similar to:
        /// {
        ///     "headers":{"eventprimarysource":"NPD","eventenv":"test","eventname":"new_event","eventversion":"1"},
        ///     "body":"\"2018-11-27 17:27:59.000\",\"NPD\",\"test\",\"new_event\",\"1\""
        /// }
        /// </summary>
        /// <param name="telemetryEvent">Event to be sent.</param>
        /// <returns>JSON for the Telemetry event.</returns>
        public static JsonObject BuildJson(TelemetryEvent telemetryEvent)
        {
            // The payload is built first and independently of the headers, so the body and the
            // headers each read the settings separately.
            string payload = BuildPayload(telemetryEvent);

            JsonObject headers = new JsonObject
            {
                { HEADER_SOURCE, TelemetrySettings.TelemetrySource },
                { HEADER_ENVIRONMENT, TelemetrySettings.TelemetryEnvironment },
                { HEADER_NAME, telemetryEvent.eventName},
                { HEADER_VERSION, telemetryEvent.version }
            };

            JsonObject finalJson = new JsonObject
            {
                { HEADERS, headers },
                { BODY, payload }
            };

            return finalJson;
        }
        /// <summary>
        /// Builds the payload for the event.
        /// All values in the event's payloadValues are added on to the end of the payload.
        /// </summary>
        /// <param name="telemetryEvent">Event to send.</param>
        /// <returns>The value payload.</returns>
        private static string BuildPayload(TelemetryEvent telemetryEvent)
        {
            // Worked example: with IncludeUID on and payloadValues {"score": 5}, the body becomes
            // "<timestamp>","NPD","test","new_event","1","<uid>","5". Keys are dropped, and values
            // appear in the dictionary's enumeration order.
            StringBuilder payload = new StringBuilder();
            payload.Append("\"");

            // First item is the timestamp recorded in GMT time format.
            var timeNow = DateTime.UtcNow.ToString(DATE_FORMAT);
            payload.Append(timeNow);

            // Add the telemetry source to the second column.
            payload.Append(COLUMN_SEPARATOR + TelemetrySettings.TelemetrySource);

            // Add the telemetry environment to the third column.
            payload.Append(COLUMN_SEPARATOR + TelemetrySettings.TelemetryEnvironment);

            // Add the event name to the fourth column.
            payload.Append(COLUMN_SEPARATOR + telemetryEvent.eventName);

            // Add the telemetry version to the next column.
            payload.Append(COLUMN_SEPARATOR + telemetryEvent.version);

            // Add the UID, if required.
            if (TelemetrySettings.IncludeUID)
            {
                // The UID takes the sixth column, after the version and before any payload values.
                payload.Append(COLUMN_SEPARATOR + UIDGenerator.GetUID());
            }

            // Add all other payload values.
            if (telemetryEvent.payloadValues != null)
            {
                foreach (KeyValuePair<string, object> parameter in telemetryEvent.payloadValues)
                {
                    // Each value is converted by string concatenation, so a null value yields an
                    // empty column.
                    payload.Append(COLUMN_SEPARATOR + parameter.Value);
                }
            }

            payload.Append("\"");

            return payload.ToString();
        }
    }
}
