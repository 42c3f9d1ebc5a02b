// Part of the Unity engine stand-in (UnityEngine.PlayerPrefs): kept in a JSON file (Host.Player.PrefsPath),
// read when first used, written on Save().
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) s_Values = Load(Host.Player.PrefsPath);
                return s_Values;
            }
        }

        internal static void Reset() { s_Values = null; }

        private static Dictionary<string, object> Load(string path)
        {
            var values = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return values;
            try
            {
                JObject root = JObject.Parse(File.ReadAllText(path));
                foreach (KeyValuePair<string, JToken> p in root)
                {
                    switch (p.Value.Type)
                    {
                        case JTokenType.Integer: values[p.Key] = p.Value.Value<int>(); break;
                        case JTokenType.Float: values[p.Key] = p.Value.Value<float>(); break;
                        default: values[p.Key] = p.Value.Value<string>(); break;
                    }
                }
            }
            catch (Exception e)
            {
                // A file that fails to parse partway logs only a warning and keeps the keys read
                // before the failure; the next Save replaces the file with just those.
                Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
            return values;
        }

        public static void Save()
        {
            string path = Host.Player.PrefsPath;
            if (string.IsNullOrEmpty(path) || s_Values == null) return;
            var root = new JObject();
            foreach (KeyValuePair<string, object> p in s_Values)
            {
                if (p.Value is float) root[p.Key] = new JValue((double)(float)p.Value);
                else root[p.Key] = JToken.FromObject(p.Value);
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, root.ToString(Formatting.Indented));
            File.Move(tmp, path, true);
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
    }
}
