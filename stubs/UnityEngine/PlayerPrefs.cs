// Stand-in for the Unity engine: PlayerPrefs, kept as JSON in PlayerPrefs.json under
// Application.persistentDataPath. The file is read on first use (again when the player root
// changes) and written on each change, so values last from run to run.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>A stored value with its type: "int", "float" or "string".</summary>
        private class Entry
        {
            public string type { get; set; }
            public string value { get; set; }
        }

        private static readonly object _lock = new object();
        private static Dictionary<string, Entry> _values;
        private static string _file;

        private static Dictionary<string, Entry> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (_values == null || file != _file)
            {
                _file = file;
                _values = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(file)) ?? new Dictionary<string, Entry>()
                    : new Dictionary<string, Entry>();
            }
            return _values;
        }

        private static void Write()
        {
            File.WriteAllText(_file, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void Set(string key, string type, string value)
        {
            lock (_lock)
            {
                Values()[key] = new Entry { type = type, value = value };
                // Each change is written to disk at once in this stub, whereas Unity keeps changes
                // in memory until Save or a normal quit writes them.
                Write();
            }
        }

        /// <summary>The stored text of a key set with this type; a key of another type counts as unset, as in Unity.</summary>
        private static string Get(string key, string type)
        {
            lock (_lock)
            {
                return Values().TryGetValue(key, out Entry e) && e.type == type ? e.value : null;
            }
        }

        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }

        public static bool HasKey(string key)
        {
            lock (_lock) return Values().ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                if (Values().Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                Values().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (_lock)
            {
                Values();
                Write();
            }
        }
    }
}
