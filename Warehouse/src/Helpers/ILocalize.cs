/*
 * Defines platform hooks to read the current culture and apply the locale.
 */
namespace Warehouse.Helpers
{
    using System.Globalization;

    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale();
    }
}
