using Xamarin.Forms;

namespace Warehouse.Helpers
{
    /// <summary>
    /// {hlp:Translate Key}: the same as {me:Translate Key}, for the XAML that maps this namespace.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : Controls.TranslateExtension
    {
    }
}
