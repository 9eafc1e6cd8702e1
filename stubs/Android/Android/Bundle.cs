// Stand-in for Mono.Android's Android.OS.Bundle: a plain key/value bag handed to the activity lifecycle.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value as string : null;
    }
}
