/*
 * Xamarin.Forms page code-behind that builds its XAML layout, then applies the helper's border
 * setup.
 */
using Xamarin.Forms;
using Warehouse.Helpers;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    public partial class ServerInstancePage : ContentPage
    {
        public ServerInstancePage()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the XAML-defined content already exists when
            // borders are set.
            this.SetupIPhoneXBorders(false);
        }
    }
}
