// Stand-in for Mono.Android's Android.Content.Intent: an action with extras, as broadcasts and activity results carry it.
using System.Collections.Generic;

namespace Android.Content
{
    public class Intent
    {
        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public bool HasExtra(string name) => _extras.ContainsKey(name);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, byte[] value) => Put(name, value);

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var value) ? value as string : null;

        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;

        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.TryGetValue(name, out var value) && value is bool b ? b : defaultValue;

        public byte[] GetByteArrayExtra(string name) => _extras.TryGetValue(name, out var value) ? value as byte[] : null;

        Intent Put(string name, object value)
        {
            _extras[name] = value;
            return this;
        }
    }
}
