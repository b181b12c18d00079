// Stand-in for the UnityEngine engine: JsonUtility (the engine's serialization rules over Newtonsoft.Json) and PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // The engine's rules: instance fields that are public or [SerializeField], not [NonSerialized], of a
        // serializable type (primitive, string, enum, engine value type, [Serializable] class or struct,
        // or an array / List of those); no properties. Null strings, lists and objects are written empty.
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var list = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && IsSerializable(f.FieldType)
                            && !list.Any(m => m.Name == f.Name))
                            list.Add(f);
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                var type = ((FieldInfo)member).FieldType;
                // Unity writes a null field of such a self-containing class as empty objects down
                // to a fixed nesting depth limit, with a warning. This stub leaves the field null
                // instead, because Cycles rejects the class as soon as its type repeats.
                if (type == typeof(string) || IsList(type) || (type.IsClass && !Cycles(type, new HashSet<Type>())))
                    p.ValueProvider = new EmptyForNull(p.ValueProvider, type);
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract)
                    c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                return c;
            }
        }

        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider inner; readonly Type type;
            public EmptyForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) => inner.SetValue(target, value);
            public object GetValue(object target) => inner.GetValue(target) ?? Empty(type);
        }

        static object Empty(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            try { return Activator.CreateInstance(t, true); } catch { return null; }
        }

        static bool IsList(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool IsSerializable(Type t)
        {
            if (IsList(t))
                return (!t.IsArray || t.GetArrayRank() == 1) && !IsList(ElementOf(t)) && IsSerializable(ElementOf(t));
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(JsonUtility).Assembly) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.Assembly == typeof(object).Assembly || t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // A class that can contain itself is left null, as writing it empty would never end.
        static bool Cycles(Type t, HashSet<Type> seen)
        {
            if (IsList(t)) return false;
            if (!t.IsClass || t == typeof(string)) return false;
            if (!seen.Add(t)) return true;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (IsSerializable(f.FieldType) && f.FieldType.IsClass && Cycles(f.FieldType, seen)) return true;
            seen.Remove(t);
            return false;
        }

        internal static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }

    // Kept in playerprefs.json under persistentDataPath, written at every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                // The file is read again whenever Application.persistentDataPath points somewhere
                // new, so values follow that folder. Unity does not keep its PlayerPrefs under
                // persistentDataPath: on Windows they go in the registry and on macOS in a plist.
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                    foreach (var kv in JObject.Parse(File.ReadAllText(path)))
                        values[kv.Key] = kv.Value.Type switch
                        {
                            JTokenType.Integer => (object)kv.Value.Value<int>(),
                            JTokenType.Float => kv.Value.Value<float>(),
                            _ => kv.Value.Value<string>(),
                        };
                return values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        /// <summary>
        /// Unity keeps PlayerPrefs changes in memory until Save is called or the application quits.
        /// Here every Set, DeleteKey that removes something and DeleteAll rewrites the whole file
        /// at once.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
    }
}
