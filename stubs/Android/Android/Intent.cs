// Stand-in for Mono.Android's Android.Content.Intent: an action with extras, as broadcasts and activity results carry it.
using System.Collections.Generic;

namespace Android.Content
{
    /// <summary>
    /// An action with named extras, of which only string and int values can be put.
    /// </summary>
    public class Intent
    {
        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value as string : null;

        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;

        Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }
    }
}
