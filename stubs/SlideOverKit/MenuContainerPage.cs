// Stand-in for SlideOverKit's MenuContainerPage: a ContentPage that carries a side menu and opens or closes it.
using Xamarin.Forms;

namespace SlideOverKit
{
    public class MenuContainerPage : ContentPage
    {
        private SlideMenuView _slideMenu;

        /// <summary>
        /// The menu is parented to the page (not placed in its content), so it inherits the page's
        /// resources; the screen shows it while IsShown is true.
        /// </summary>
        public SlideMenuView SlideMenu
        {
            get => _slideMenu;
            set
            {
                if (_slideMenu != null)
                    _slideMenu.Parent = null;
                _slideMenu = value;
                if (_slideMenu != null)
                    _slideMenu.Parent = this;
                OnPropertyChanged();
            }
        }

        public void ShowMenu()
        {
            if (SlideMenu != null)
                SlideMenu.IsShown = true;
        }

        public void HideMenu()
        {
            if (SlideMenu != null)
                SlideMenu.IsShown = false;
        }

        /// <summary>Back closes an open menu first, as it closes an open drawer; else it goes to the page.</summary>
        protected override bool OnBackButtonPressed()
        {
            if (SlideMenu == null || !SlideMenu.IsShown)
                return base.OnBackButtonPressed();
            HideMenu();
            return true;
        }
    }
}
