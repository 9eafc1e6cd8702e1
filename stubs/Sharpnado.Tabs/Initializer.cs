// Stand-in for Sharpnado.Tabs' Initializer and its XAML namespace: the tab controls need no renderer, so there is nothing to set up.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.Tabs")]

namespace Sharpnado.Tabs
{
    public static class Initializer
    {
        /// <summary>The real package registers its renderers and logger here; these views are drawn by Xamarin.Forms itself.</summary>
        public static void Initialize(bool loggerEnable, bool debugLogEnable)
        {
        }
    }
}
