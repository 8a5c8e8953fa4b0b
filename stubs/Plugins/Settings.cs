// Stand-in for Plugin.Settings: typed values kept in a JSON file, so they survive a restart as the
// phone's shared preferences do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Plugin.Settings' ISettings also has Remove, Clear and Contains; this stub's interface has
    /// only the add-or-update and get members.
    /// </summary>
    public interface ISettings
    {
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        bool AddOrUpdateValue(string key, double value, string fileName = null);
        bool AddOrUpdateValue(string key, Guid value, string fileName = null);
        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, long value, string fileName = null);
        bool AddOrUpdateValue(string key, decimal value, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        double GetValueOrDefault(string key, double defaultValue, string fileName = null);
        Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null);
        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        long GetValueOrDefault(string key, long defaultValue, string fileName = null);
        decimal GetValueOrDefault(string key, decimal defaultValue, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        /// <summary>
        /// The file that holds the values; a test points it at a file of its own.
        /// </summary>
        public static string FilePath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BririTro", "settings.json");

        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        static readonly object s_lock = new object();

        Dictionary<string, JsonElement> Load() =>
            File.Exists(CrossSettings.FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(CrossSettings.FilePath))
                : new Dictionary<string, JsonElement>();

        bool Put<T>(string key, T value)
        {
            lock (s_lock)
            {
                var values = Load();
                values[key] = JsonSerializer.SerializeToElement(value);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(CrossSettings.FilePath)));
                File.WriteAllText(CrossSettings.FilePath, JsonSerializer.Serialize(values));
                return true;
            }
        }

        T Get<T>(string key, T defaultValue)
        {
            lock (s_lock)
                return Load().TryGetValue(key, out var value) ? value.Deserialize<T>() : defaultValue;
        }

        /// <summary>
        /// Every member here ignores fileName. The plug-in keeps values in a separate named
        /// preferences file when one is given, while this stub puts all keys in the one file at
        /// CrossSettings.FilePath.
        /// </summary>
        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Put(key, value);
        public bool AddOrUpdateValue(string key, double value, string fileName = null) => Put(key, value);
        public bool AddOrUpdateValue(string key, Guid value, string fileName = null) => Put(key, value);
        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) => Put(key, value);
        public bool AddOrUpdateValue(string key, int value, string fileName = null) => Put(key, value);
        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Put(key, value);
        public bool AddOrUpdateValue(string key, long value, string fileName = null) => Put(key, value);
        public bool AddOrUpdateValue(string key, decimal value, string fileName = null) => Put(key, value);
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Get(key, defaultValue);
        public double GetValueOrDefault(string key, double defaultValue, string fileName = null) => Get(key, defaultValue);
        public Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null) => Get(key, defaultValue);
        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) => Get(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Get(key, defaultValue);
        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Get(key, defaultValue);
        public long GetValueOrDefault(string key, long defaultValue, string fileName = null) => Get(key, defaultValue);
        public decimal GetValueOrDefault(string key, decimal defaultValue, string fileName = null) => Get(key, defaultValue);
    }
}
