/*
 * Settings page whose constructor builds its XAML-defined controls, then calls the iPhone X border
 * helper with true.
 */
using Warehouse.Helpers;
using Xamarin.Forms;

namespace Warehouse.Pages.Settings
{
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(true);
        }
    }
}
