// Stand-in for UnityEngine.PlayerPrefs: in memory; Save() and quit write <dataPath>/PlayerPrefs.json, Engine.Reset reads it.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store = new Store();
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            s_Store = new Store();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Json) ?? new Store();
                s_Store.Ints ??= new Dictionary<string, int>();
                s_Store.Floats ??= new Dictionary<string, float>();
                s_Store.Strings ??= new Dictionary<string, string>();
            }
            catch (JsonException e)
            {
                System.Console.Error.WriteLine("PlayerPrefs: " + path + " unreadable: " + e.Message);
            }
        }

        public static void Save()
        {
            // Prefs go to a JSON file under persistentDataPath, whereas Unity keeps them in each
            // platform's own store, such as the registry on Windows.
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Store, s_Json));
        }

        public static bool HasKey(string key)
        {
            return s_Store.Ints.ContainsKey(key) || s_Store.Floats.ContainsKey(key) || s_Store.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            s_Store.Ints.Remove(key);
            s_Store.Floats.Remove(key);
            s_Store.Strings.Remove(key);
        }

        public static void DeleteAll()
        {
            s_Store = new Store();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            int v;
            return s_Store.Ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            float v;
            return s_Store.Floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return s_Store.Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        // A key holds one type at a time, as in Unity.
        public static void SetInt(string key, int value) { DeleteKey(key); s_Store.Ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); s_Store.Floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); s_Store.Strings[key] = value; }
    }
}
