// Stand-in for UnityEngine.PlayerPrefs (Unity engine): strings in memory, saved to one file in the host's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values = new Dictionary<string, string>();
        /// <summary>
        /// Until Host.Reset names a folder, each run starts in a fresh temporary folder, so saved
        /// values never carry over between runs, unlike Unity's persistent prefs.
        /// </summary>
        private static string file = Path.Combine(TempFolder(), "prefs.json");

        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        // Writes every value to prefs.json in the folder given to Host.Reset.
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        internal static void Load(string folder)
        {
            file = Path.Combine(folder ?? TempFolder(), "prefs.json");
            values = File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                : new Dictionary<string, string>();
        }

        private static string TempFolder()
        {
            return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
        }
    }
}
