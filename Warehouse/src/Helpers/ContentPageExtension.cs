/*
 * Adjusts page appearance per platform. On iOS, SetupIPhoneXBorders turns on safe-area layout and
 * colors the page background behind the safe-area margins: settings pages get a theme-dependent
 * fixed color, other pages copy the color of their content's last visible child. On Android,
 * SetMaterialTheme switches the page to the Material visual.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Application = Xamarin.Forms.Application;
using VisualElement = Xamarin.Forms.VisualElement;

namespace Warehouse.Helpers
{
    public static class ContentPageExtension
    {
        /// <summary>
        /// Tries to guess the backgroundcolor of the page's content
        /// using the color of the last visible control
        /// </summary>
        public static void SetupIPhoneXBorders(this ContentPage page, bool settings = false)
        {
            // Compares the platform string, so every non-iOS platform leaves the page untouched.
            if (Device.RuntimePlatform != "iOS") return;
            
            //Xamarin.Forms needs an extra property to handle background to safe area
            Page.SetUseSafeArea(page.On<iOS>(), true);

            //To avoid white borders on settings views....
            if (settings || page.Content is TableView)
            {
                // Dark theme gives black, any other theme the fixed light grey. The return keeps
                // the guessing step from overriding it.
                SetSettingsBackgroundColor(page);
                return;
            }

            TryToGuessBackgroundColor(page);
        }

        private static void SetSettingsBackgroundColor(ContentPage page)
        {
            page.BackgroundColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.FromHex("EFEFF4");
        }

        private static void TryToGuessBackgroundColor(ContentPage page)
        {
            if (page.Content == null || !(page.Content is Layout mainLayout))
                return;

            // The last visible child in Children order wins. If none is visible, the page keeps
            // its current background.
            var lastVisibleControl = (page.Content as Layout).Children.LastOrDefault(el => el is VisualElement visElement && visElement.IsVisible);
            if (lastVisibleControl == null) return;

            var lastVisibleVisualElement = lastVisibleControl as VisualElement;
            page.BackgroundColor = lastVisibleVisualElement.BackgroundColor;
            // The page has taken the child's color, so a layout with no color of its own is set to
            // white instead of showing through.
            if (mainLayout.BackgroundColor == Color.Default) mainLayout.BackgroundColor = Color.White;
        }

        public static void SetMaterialTheme(this ContentPage page)
        {
            // Every other platform keeps its current Visual.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                page.Visual = VisualMarker.Material;
        }
    }
}
