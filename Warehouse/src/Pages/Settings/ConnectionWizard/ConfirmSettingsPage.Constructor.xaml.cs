/*
 * Content page whose constructor only builds its XAML-defined layout, which the attribute compiles
 * at build time.
 */
using Warehouse.ViewModels.Settings.ConnectionWizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmSettingsPage : ContentPage
    {
        public ConfirmSettingsPage()
        {
            // Must run first, because named controls from the XAML stay null until this call
            // creates them.
            InitializeComponent();
        }
    }
}
