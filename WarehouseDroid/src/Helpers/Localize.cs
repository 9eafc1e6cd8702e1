using System.Globalization;
using System.Threading;
using Warehouse.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Warehouse.Droid.Helpers.Localize))]

namespace Warehouse.Droid.Helpers
{
    /// <summary>
    /// The device's language setting as a .NET culture: the language and region, else the language alone, else
    /// English.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var locale = Java.Util.Locale.Default;
            // Java still uses the old codes for Indonesian, Hebrew and Yiddish.
            var language = locale.Language switch
            {
                "in" => "id",
                "iw" => "he",
                "ji" => "yi",
                _ => locale.Language
            };
            var names = string.IsNullOrEmpty(locale.Country) ? new[] { language, "en" } : new[] { language + "-" + locale.Country, language, "en" };
            foreach (var name in names)
            {
                try
                {
                    return CultureInfo.GetCultureInfo(name);
                }
                catch (CultureNotFoundException)
                {
                }
            }
            return CultureInfo.InvariantCulture;
        }

        public void SetLocale()
        {
            var culture = GetCurrentCultureInfo();
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
