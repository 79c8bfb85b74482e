// Stand-in for Xamarin.Essentials Preferences and SecureStorage: key/value pairs kept in JSON files under
// <LocalApplicationData>/.essentials (SecureStorage is not encrypted here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    // One JSON file of string values; every call reads and writes the file under one lock.
    internal class JsonStore
    {
        static readonly object fileLock = new object();
        // Keeps date-like strings as written (a stored DateTime keeps its round-trip form).
        static readonly JsonSerializerSettings readSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        readonly string fileName;

        public JsonStore(string fileName)
        {
            this.fileName = fileName;
        }

        string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ".essentials", fileName);

        public string Get(string key)
        {
            lock (fileLock)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        public void Set(string key, string value)
        {
            Change(values => values[key] = value);
        }

        public bool Remove(string key)
        {
            var removed = false;
            Change(values => removed = values.Remove(key));
            return removed;
        }

        public void Clear()
        {
            Change(values => values.Clear());
        }

        void Change(Action<Dictionary<string, string>> change)
        {
            lock (fileLock)
            {
                var values = Load();
                change(values);
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath), readSettings) ?? new Dictionary<string, string>();
        }
    }

    public static class Preferences
    {
        static readonly JsonStore store = new JsonStore("preferences.json");

        public static void Remove(string key) => store.Remove(key);
        public static void Clear() => store.Clear();

        public static string Get(string key, string defaultValue) => store.Get(key) ?? defaultValue;
        public static bool Get(string key, bool defaultValue) => bool.TryParse(store.Get(key), out var v) ? v : defaultValue;
        public static int Get(string key, int defaultValue) => int.TryParse(store.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static long Get(string key, long defaultValue) => long.TryParse(store.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static double Get(string key, double defaultValue) => double.TryParse(store.Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static DateTime Get(string key, DateTime defaultValue) => DateTime.TryParse(store.Get(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var v) ? v : defaultValue;

        // A null string removes the key, as on the phone.
        public static void Set(string key, string value)
        {
            if (value == null)
                store.Remove(key);
            else
                store.Set(key, value);
        }
        public static void Set(string key, bool value) => store.Set(key, value.ToString());
        public static void Set(string key, int value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, long value) => store.Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, double value) => store.Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        /// <summary>
        /// Dates are kept here as round-trip ("o") text, read back with RoundtripKind, where
        /// Xamarin.Essentials stores the number from DateTime.ToBinary and reads it back with
        /// DateTime.FromBinary.
        /// </summary>
        public static void Set(string key, DateTime value) => store.Set(key, value.ToString("o", CultureInfo.InvariantCulture));
    }

    public static class SecureStorage
    {
        static readonly JsonStore store = new JsonStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => store.Remove(key);
        public static void RemoveAll() => store.Clear();
    }
}
