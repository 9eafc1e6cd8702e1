/*
 * Builds the connection wizard's welcome screen from its compiled XAML, then applies the shared
 * iPhone X border helper.
 */
using Warehouse.Helpers;
using Warehouse.ViewModels.Settings.ConnectionWizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();

            // Called after InitializeComponent so the XAML-defined content already exists when the
            // helper runs.
            this.SetupIPhoneXBorders(false);
        }
    }
}
