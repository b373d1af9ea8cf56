// Part of the Unity engine stand-in: PlayerPrefs, kept in a file (PlayerPrefs.json) under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Unity keeps PlayerPrefs in the platform's own store (the registry on Windows, a plist on
    /// macOS). This stub keeps them as strings in one JSON file, so ints and floats are written as
    /// invariant-culture text and parsed back when read.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> _values;
        private static string _loadedFrom;
        private static bool _changed;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                // The file is read again whenever persistentDataPath changes, and values set but
                // not saved under the old path are dropped.
                if (_values == null || _loadedFrom != path)
                {
                    _values = new Dictionary<string, string>();
                    _loadedFrom = path;
                    if (File.Exists(path))
                    {
                        try
                        {
                            _values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? _values;
                        }
                        catch (JsonException e)
                        {
                            Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
                        }
                    }
                }
                return _values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            _changed = true;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out string value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : defaultValue;
        }

        public static void Save()
        {
            string path = FilePath;
            string json = JsonSerializer.Serialize(Values);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json);
            _changed = false;
        }

        /// <summary>The player loop writes changes at the end of each frame, so nothing is lost on a kill.</summary>
        internal static void SaveIfChanged()
        {
            if (_changed)
            {
                Save();
            }
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            _changed = true;
        }
    }
}
