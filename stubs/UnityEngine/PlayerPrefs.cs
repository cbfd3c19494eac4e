// Stand-in for the engine (UnityEngine): plain, written from how the game calls it.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // Kept in memory and written whole to FilePath on every Set: one "type<TAB>key<TAB>value" line per key.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private static string _filePath;

        static PlayerPrefs()
        {
            FilePath = "PlayerPrefs.txt";
        }

        // Stand-in only: setting it clears memory and loads that file if it exists.
        public static string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                _values.Clear();
                if (!File.Exists(value))
                {
                    return;
                }
                foreach (string line in File.ReadAllLines(value))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3)
                    {
                        continue;
                    }
                    string key = Unescape(parts[1]), text = Unescape(parts[2]);
                    switch (parts[0])
                    {
                        case "int":
                            _values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                            break;
                        case "float":
                            _values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                            break;
                        case "string":
                            _values[key] = text;
                            break;
                    }
                }
            }
        }

        public static bool HasKey(string key) => _values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in _values)
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                string text = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : (string)kv.Value;
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
            }
            File.WriteAllText(_filePath, sb.ToString());
        }

        private static void Set(string key, object value)
        {
            _values[key] = value;
            Save();
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }
    }
}
