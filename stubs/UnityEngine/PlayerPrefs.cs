// Stand-in for the Unity engine's PlayerPrefs: typed keys kept in memory and, when the environment variable
// UNITY_PLAYERPREFS_FILE names a file, loaded from it on first use and written to it (JSON) on each change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static readonly object _lock = new object();
        private static Store _store;

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Any thread may call in here under the lock; Unity's PlayerPrefs instead throws when
            // used off the main thread.
            lock (_lock)
            {
                return Load().Ints.TryGetValue(key, out int value) ? value : defaultValue;
            }
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (_lock)
            {
                return Load().Floats.TryGetValue(key, out float value) ? value : defaultValue;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (_lock)
            {
                return Load().Strings.TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (_lock)
            {
                Remove(key);
                _store.Ints[key] = value;
                WriteFile();
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (_lock)
            {
                Remove(key);
                _store.Floats[key] = value;
                WriteFile();
            }
        }

        public static void SetString(string key, string value)
        {
            lock (_lock)
            {
                Remove(key);
                _store.Strings[key] = value ?? string.Empty;
                WriteFile();
            }
        }

        public static void DeleteAll()
        {
            lock (_lock)
            {
                _store = new Store();
                WriteFile();
            }
        }

        /// <summary>The file is already written on each change; Save writes it again.</summary>
        public static void Save()
        {
            lock (_lock)
            {
                Load();
                WriteFile();
            }
        }

        /// <summary>
        /// Stand-in only: forgets every key held in memory. The next call loads again from the file named by
        /// UNITY_PLAYERPREFS_FILE at that time, if any (as a restarted player would).
        /// </summary>
        public static void Reset()
        {
            lock (_lock)
            {
                _store = null;
            }
        }

        private static Store Load()
        {
            if (_store == null)
            {
                _store = new Store();
                string path = FilePath();
                if (path != null && File.Exists(path))
                {
                    _store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store();
                }
            }
            return _store;
        }

        /// <summary>A key holds one type at a time: setting it as another type drops the old value.</summary>
        private static void Remove(string key)
        {
            Store store = Load();
            store.Ints.Remove(key);
            store.Floats.Remove(key);
            store.Strings.Remove(key);
        }

        private static void WriteFile()
        {
            string path = FilePath();
            if (path != null)
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(_store, Formatting.Indented));
            }
        }

        private static string FilePath()
        {
            string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE");
            return string.IsNullOrEmpty(path) ? null : path;
        }
    }
}
