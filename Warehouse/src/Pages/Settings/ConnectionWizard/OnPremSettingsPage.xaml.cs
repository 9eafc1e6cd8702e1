/*
 * Builds the page from its markup, sets up its borders, then applies the material theme on every
 * layout except the small one.
 */
using Warehouse.Helpers;
using Xamarin.Forms;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    public partial class OnPremSettingsPage : ContentPage
    {
        public OnPremSettingsPage()
        {
            InitializeComponent();

            this.SetupIPhoneXBorders(false);

            if (App.CurrentAppLayout != AppLayout.Small)
                this.SetMaterialTheme();
        }
    }
}
