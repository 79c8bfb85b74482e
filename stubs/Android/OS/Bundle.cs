// Stand-in for Android.OS.Bundle: named values carried by an Intent.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool IsEmpty => values.Count == 0;

        public ICollection<string> KeySet()
        {
            return new List<string>(values.Keys);
        }

        public object Get(string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public void Put(string key, object value)
        {
            values[key] = value;
        }

        /// <summary>
        /// Any stored value gives its ToString(); Android's GetString gives null for a value that
        /// is not a string.
        /// </summary>
        public string GetString(string key)
        {
            return Get(key)?.ToString();
        }
    }
}
