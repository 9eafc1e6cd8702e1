// Stand-in for Mono.Android's Java.Util.Locale: the phone's locale, from WAREHOUSE_DEVICE_LOCALE (Android's form, e.g.
// es_ES) or else the host's UI culture.
using System;
using System.Globalization;

namespace Java.Util
{
    public class Locale
    {
        static Locale _default;

        Locale(string language, string country)
        {
            Language = language.ToLowerInvariant();
            Country = country.ToUpperInvariant();
        }

        public static Locale Default =>
            _default ??= Parse(Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_LOCALE") ?? CultureInfo.CurrentUICulture.Name);

        public string Language { get; }

        public string Country { get; }

        static Locale Parse(string name)
        {
            var parts = name.Split('_', '-');
            return new Locale(parts[0].Length == 0 ? "en" : parts[0], parts.Length > 1 ? parts[1] : "");
        }
    }
}
