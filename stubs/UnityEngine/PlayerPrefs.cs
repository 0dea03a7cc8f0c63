// Stand-in for Unity's PlayerPrefs: int and string values kept in <persistentDataPath>/prefs.json, written at each change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(EngineLoop.DataPath, "prefs.json"); } }

        internal static void Forget() { values = null; loadedFrom = null; }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, object>();
                loadedFrom = path;
                if (File.Exists(path))
                {
                    try
                    {
                        foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(path)))
                        {
                            if (p.Value.Type == JTokenType.Integer) values[p.Key] = (int)p.Value;
                            else values[p.Key] = (string)p.Value;
                        }
                    }
                    catch (Exception ex) { Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + ex.Message); }
                }
                return values;
            }
        }

        /// <summary>
        /// Every Set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        static void Set(string key, object v) { Values[key] = v; Save(); }

        static void Save()
        {
            JObject o = new JObject();
            foreach (KeyValuePair<string, object> p in Values)
            {
                if (p.Value is int i) o[p.Key] = i;
                else o[p.Key] = (string)p.Value;
            }
            Directory.CreateDirectory(EngineLoop.DataPath);
            File.WriteAllText(FilePath, o.ToString());
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }
}
