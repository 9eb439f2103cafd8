// Stand-in for UnityEngine.JsonUtility, on Newtonsoft.Json with Unity's rules: public and [SerializeField] fields only;
// FromJson refuses UnityEngine.Object types, FromJsonOverwrite fills them; object references as {"instanceID":n}.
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
        private static readonly Dictionary<int, WeakReference<Object>> live = new Dictionary<int, WeakReference<Object>>();

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            FloatFormatHandling = FloatFormatHandling.DefaultValue,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object o) live[o.GetInstanceID()] = new WeakReference<Object>(o);
            var jo = new JObject();
            var serializer = JsonSerializer.Create(Settings);
            foreach (var f in Serializer.SerializedFields(obj.GetType()))
                jo[f.Name] = f.GetValue(obj) == null ? JValue.CreateNull() : ToToken(f.GetValue(obj), f.FieldType, serializer);
            return jo.ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        private static JToken ToToken(object value, Type declared, JsonSerializer serializer)
        {
            if (value is Object o) return Ref(o);
            return JToken.FromObject(value, serializer);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            var obj = JsonConvert.DeserializeObject(json, type, Settings);
            Serializer.FillNulls(obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
            Serializer.FillNulls(objectToOverwrite);
        }

        internal static JToken Ref(Object o)
        {
            if (o == null) return new JObject { ["instanceID"] = 0 };
            live[o.GetInstanceID()] = new WeakReference<Object>(o);
            return new JObject { ["instanceID"] = o.GetInstanceID() };
        }

        /// <summary>
        /// Only objects recorded in live by ToJson or Ref can be found again, so any other
        /// instanceID resolves to null. Unity resolves an instanceID to any live object that has
        /// that ID.
        /// </summary>
        internal static Object Resolve(int id) => live.TryGetValue(id, out var w) && w.TryGetTarget(out var o) && o ? o : null;

        private class UnityResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
                => Serializer.SerializedFields(objectType).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                var ft = ((FieldInfo)member).FieldType;
                if (typeof(Object).IsAssignableFrom(ft)) p.Converter = RefConverter.Instance;
                var elem = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : null;
                if (elem != null && typeof(Object).IsAssignableFrom(elem)) p.ItemConverter = RefConverter.Instance;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(objectType, true)
                        : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType); // as Unity's, no constructor runs
                return c;
            }
        }

        private class RefConverter : JsonConverter
        {
            public static readonly RefConverter Instance = new RefConverter();
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => Ref(value as Object).WriteTo(writer);
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                var id = token.Type == JTokenType.Object ? (int?)token["instanceID"] ?? 0 : 0;
                var o = Resolve(id);
                return o != null && objectType.IsInstanceOfType(o) ? o : null;
            }
        }
    }
}
