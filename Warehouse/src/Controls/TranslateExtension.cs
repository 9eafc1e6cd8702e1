using System;
using Warehouse.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Controls
{
    /// <summary>
    /// {me:Translate Key}: the string Key in the app's language. A key the strings do not have is
    /// shown as it is. The service provider is not used, so ProvideValue(null) works from code.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Translate(Text);
        }

        public static string Translate(string key)
        {
            if (string.IsNullOrEmpty(key))
                return "";

            return WarehouseStrings.ResourceManager.GetString(key, WarehouseStrings.Culture) ?? key;
        }
    }
}
