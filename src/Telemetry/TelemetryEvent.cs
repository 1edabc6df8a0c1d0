/*
 * A named, versioned event with optional payload values, creatable as an asset, that passes itself
 * to Telemetry.SendTelemetry on Send.
 */
using UnityEngine;

namespace Telemetry
{
    [CreateAssetMenu]
    public class TelemetryEvent : ScriptableObject
    {
        public string eventName = "new_event";

        public string version = "1";

        public System.Collections.Generic.IDictionary<string, object> payloadValues;
        
        public void Send()
        {
            Telemetry.SendTelemetry(this);
        }
    }
}
