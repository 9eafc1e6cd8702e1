/*
 * Page loads its XAML-defined layout, then applies the iPhone X border setup from
 * Warehouse.Helpers, passing false.
 */
using Warehouse.Helpers;
using Xamarin.Forms;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    public partial class ConfirmSettingsPage : ContentPage
    {
        public ConfirmSettingsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
        }
    }
}
