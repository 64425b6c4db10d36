// Part of the Unity engine stand-in: PlayerPrefs kept in memory and written to
// <Application.persistentDataPath>/PlayerPrefs.json on every change and on Save().
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static readonly object s_lock = new object();
        private static Dictionary<string, object> s_values;
        private static string s_loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        // Reads the file on first use and again whenever persistentDataPath points somewhere else.
        private static Dictionary<string, object> Values()
        {
            string path = FilePath;
            if (s_values != null && s_loadedFrom == path) return s_values;
            var values = new Dictionary<string, object>();
            if (File.Exists(path))
            {
                // JSON integers come back as int and every other value comes back as string, since
                // this stub stores only ints and strings and has no SetFloat or GetFloat, unlike
                // Unity.
                foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
                    values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>() : p.Value.Value<string>();
            }
            s_values = values;
            s_loadedFrom = path;
            return values;
        }

        private static void Write()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(Values(), Formatting.Indented));
            File.Move(tmp, path, true);
        }

        private static void Set(string key, object value)
        {
            lock (s_lock) { Values()[key] = value; Write(); }
        }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_lock) { return Values().TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static bool HasKey(string key) { lock (s_lock) { return Values().ContainsKey(key); } }
        public static void DeleteAll() { lock (s_lock) { Values().Clear(); Write(); } }
        public static void Save() { lock (s_lock) { Write(); } }
    }
}
