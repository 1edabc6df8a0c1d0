// Stands in for the GameSparks SDK's core types (GameSparks.Core): the session state and the data bags that requests and responses carry.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace GameSparks.Core
{
    public static class GS
    {
        // True once the in-process server has authenticated a player in this session.
        public static bool Authenticated { get; internal set; }
    }

    // A JSON object as a dictionary: values are strings, numbers, booleans, nested dictionaries and lists.
    public class GSData
    {
        public IDictionary<string, object> BaseData { get; private set; }

        public GSData() : this(new Dictionary<string, object>()) { }

        public GSData(IDictionary<string, object> data)
        {
            BaseData = data ?? new Dictionary<string, object>();
        }

        public string JSON { get { return JsonConvert.SerializeObject(BaseData); } }

        object Get(string name)
        {
            object value;
            return BaseData.TryGetValue(name, out value) ? value : null;
        }

        public string GetString(string name)
        {
            var value = Get(name);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int? GetInt(string name)
        {
            var value = Get(name);
            return value == null ? (int?)null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public long? GetLong(string name)
        {
            var value = Get(name);
            return value == null ? (long?)null : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public bool? GetBoolean(string name)
        {
            var value = Get(name);
            return value == null ? (bool?)null : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public GSData GetGSData(string name)
        {
            return Get(name) is IDictionary<string, object> dict ? new GSData(dict) : null;
        }
    }

    // Request data built from a dictionary (analytics payloads).
    public class GSObject : GSData
    {
        public GSObject(IDictionary<string, object> data) : base(data) { }
    }
}
