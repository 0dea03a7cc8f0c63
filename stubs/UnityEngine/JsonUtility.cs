// Stand-in for Unity's JsonUtility, on Newtonsoft.Json: serialized fields only (public or [SerializeField], private ones
// included), nested [Serializable] classes, arrays and lists; objects are made even without a parameterless constructor.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                c.DefaultCreator = () => Cloner.New(objectType);
                c.DefaultCreatorNonPublic = false;
                c.OverrideCreator = null;
                c.CreatorParameters.Clear();
                return c;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> props = new List<JsonProperty>();
                HashSet<string> names = new HashSet<string>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsNotSerialized || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!Cloner.IsSerializableType(f.FieldType) || !names.Add(f.Name)) continue;
                        JsonProperty p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        p.ValueProvider = new Defaulting(f);
                        props.Add(p);
                    }
                return props;
            }
        }

        // Reads null strings, arrays, lists and nested classes as Unity writes them: "", [], [] and an object of defaults.
        sealed class Defaulting : IValueProvider
        {
            readonly FieldInfo f;
            public Defaulting(FieldInfo f) { this.f = f; }
            public void SetValue(object target, object value) { f.SetValue(target, value); }
            public object GetValue(object target)
            {
                object v = f.GetValue(target);
                if (v != null) return v;
                Type t = f.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                return Cloner.New(t);
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            // Newtonsoft also reads top-level arrays, lists and primitives here, which Unity's
            // JsonUtility does not support.
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
