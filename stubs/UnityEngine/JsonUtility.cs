// Stands in for the Unity engine's JsonUtility, over Newtonsoft.Json with the engine's field rules: public fields and
// [SerializeField] ones, not [NonSerialized]; enums as numbers (names accepted when reading); asset references as their paths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, Formatting.None, settings);
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        internal static void Populate(JObject json, object target)
        {
            using (var reader = json.CreateReader()) JsonSerializer.Create(settings).Populate(reader, target);
        }

        class FieldResolver : DefaultContractResolver
        {
            static readonly AssetReference assetReference = new AssetReference();

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && Serialisable(f.FieldType)
                            && members.All(m => m.Name != f.Name))
                            members.Add(f);
                return members;
            }

            static bool Serialisable(Type type)
            {
                // Dictionaries, nested lists and multidimensional arrays pass this test and are
                // written here, though Unity's JsonUtility leaves such fields out.
                return type != typeof(object) && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                var type = property.PropertyType;
                var element = type.IsArray ? type.GetElementType()
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (typeof(Object).IsAssignableFrom(type))
                {
                    // Unity's JsonUtility writes an object reference as its instance ID, not as a
                    // path.
                    property.Converter = assetReference;
                    property.ReferenceLoopHandling = ReferenceLoopHandling.Serialize;
                }
                else if (element != null && typeof(Object).IsAssignableFrom(element))
                {
                    property.ItemConverter = assetReference;
                    property.ItemReferenceLoopHandling = ReferenceLoopHandling.Serialize;
                }
                return property;
            }
        }

        // An asset in a field is written as the path it was loaded or registered under, and read back with Resources.Load.
        class AssetReference : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(value is Object asset && asset ? Resources.PathOf(asset) : null);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                return token.Type == JTokenType.String ? Resources.Load((string)token, objectType) : null;
            }
        }
    }
}
