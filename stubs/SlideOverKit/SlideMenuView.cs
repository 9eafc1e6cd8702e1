// Stand-in for SlideOverKit's SlideMenuView and MenuOrientation: the side menu's view and its open state.
using Xamarin.Forms;

namespace SlideOverKit
{
    public enum MenuOrientation
    {
        RightToLeft = 3
    }

    public class SlideMenuView : ContentView
    {
        private bool _isShown;

        public Color BackgroundViewColor { get; set; }

        public bool IsFullScreen { get; set; }

        public MenuOrientation MenuOrientations { get; set; }

        /// <summary>Whether the menu is open; set by the page's ShowMenu/HideMenu.</summary>
        public bool IsShown
        {
            get => _isShown;
            internal set
            {
                if (_isShown == value)
                    return;
                _isShown = value;
                OnPropertyChanged();
            }
        }
    }
}
