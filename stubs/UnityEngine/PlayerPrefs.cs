// Part of the Unity engine stand-in: PlayerPrefs, kept in the plain text file Host.PrefsPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// File format, one entry a line: a type letter (i, f or s), a tab, the key, a tab, the value; in keys and
    /// values a backslash, tab, newline and carriage return are written \\, \t, \n and \r.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static bool loaded;

        /// <summary>
        /// Not part of Unity's PlayerPrefs: empties the in-memory values and clears the loaded
        /// flag, so the next call of any other member rereads the file.
        /// </summary>
        internal static void Reload() { values.Clear(); loaded = false; }

        static void Load()
        {
            if (loaded) return;
            loaded = true;
            values.Clear();
            string path = Host.PrefsPath;
            // Unity keeps these values in platform storage, not in a file; here a missing path or
            // file just starts with no values.
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string key = Unescape(p[1]), v = Unescape(p[2]);
                switch (p[0])
                {
                    case "i": if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) values[key] = i; break;
                    case "f": if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) values[key] = f; break;
                    case "s": values[key] = v; break;
                }
            }
        }

        public static void Save()
        {
            Load();
            string path = Host.PrefsPath;
            if (path == null) return;
            var sb = new StringBuilder();
            foreach (var kv in values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value) { Load(); values[key] = value; }
        public static void SetFloat(string key, float value) { Load(); values[key] = value; }
        public static void SetString(string key, string value) { Load(); values[key] = value ?? string.Empty; }
        public static int GetInt(string key, int defaultValue = 0) { Load(); return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { Load(); return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { Load(); return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { Load(); return values.ContainsKey(key); }
        public static void DeleteKey(string key) { Load(); values.Remove(key); }
        public static void DeleteAll() { Load(); values.Clear(); }
    }
}
