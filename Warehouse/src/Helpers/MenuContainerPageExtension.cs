/*
 * Attaches a right-side, full-screen slide-out menu of type T to a page, keeps the menu's binding
 * context equal to the page's, and hides the menu whenever the page disappears.
 */
using SlideOverKit;
using Xamarin.Forms;

namespace Warehouse.Helpers
{
    public static class MenuContainerPageExtension
    {
        public static void SetupRightSideMenu<T>(this MenuContainerPage page) where T : SlideMenuView, new()
        {
            var menu = new T
            {
                BackgroundViewColor = Color.Transparent,
                MenuOrientations = MenuOrientation.RightToLeft,
                WidthRequest = 250,
                IsFullScreen = true,
                BindingContext = page.BindingContext,
            };

            // Without this handler the menu would keep the binding context the page had when the
            // menu was created.
            page.BindingContextChanged += (s, e) =>
            {
                menu.BindingContext = page.BindingContext;
            };

            page.Disappearing += (sender, e) =>
            {
                page.HideMenu();
            };

            page.SlideMenu = menu;
        }
    }
}
