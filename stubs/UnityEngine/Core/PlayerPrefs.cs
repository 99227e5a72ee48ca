// Stand-in for UnityEngine.PlayerPrefs (Unity engine preferences): kept in memory for the run; Save writes nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's DeleteKey, DeleteAll and the getters that take only a key are absent here.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;

        public static void Save() { }

        internal static void Clear() => values.Clear();
    }
}
