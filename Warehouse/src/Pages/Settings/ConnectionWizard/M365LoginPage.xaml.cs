/*
 * Code-behind for a compiled XAML page that loads its layout and then calls a border-setup helper.
 */
using Warehouse.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class M365LoginPage : ContentPage
    {
        public M365LoginPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, with false as its only argument.
            this.SetupIPhoneXBorders(false);
        }
    }
}
