// Stand-in for UnityEngine.PlayerPrefs: int/float/string values kept in memory, read lazily from Application.persistentDataPath/PlayerPrefs.json (again when that folder changes) and written there by Save and Application.Quit; Reload drops unsaved values and re-reads the file, as after a restart.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        public const string FileName = "PlayerPrefs.json";

        /// <summary>
        /// Here any thread may call under this lock; Unity allows PlayerPrefs only on the main
        /// thread.
        /// </summary>
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static bool HasKey(string key)
        {
            lock (gate) return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate) Values().Remove(key);
        }

        public static void DeleteAll()
        {
            lock (gate) Values().Clear();
        }

        public static void Save()
        {
            lock (gate)
            {
                var json = new JObject();
                foreach (var pair in Values())
                    json[pair.Key] = pair.Value is float f ? new JValue((double)f) : new JValue(pair.Value);
                File.WriteAllText(loadedFrom, json.ToString(Formatting.Indented));
            }
        }

        // Drops unsaved values and reads the file again.
        public static void Reload()
        {
            lock (gate) values = null;
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (gate) Values()[key] = value;
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate) return key != null && Values().TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        static Dictionary<string, object> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, FileName);
            if (values != null && file == loadedFrom) return values;
            values = new Dictionary<string, object>();
            loadedFrom = file;
            if (!File.Exists(file)) return values;
            foreach (var pair in JObject.Parse(File.ReadAllText(file)))
            {
                switch (pair.Value.Type)
                {
                    case JTokenType.Integer: values[pair.Key] = (int)pair.Value; break;
                    case JTokenType.Float: values[pair.Key] = (float)pair.Value; break;
                    default: values[pair.Key] = (string)pair.Value; break;
                }
            }
            return values;
        }
    }
}
