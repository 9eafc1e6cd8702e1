/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings.ConnectionWizard.OnPremSettings
{
    public partial class ConnectionView : ContentView
    {
        public ConnectionView()
        {
            // Builds the XAML-declared children, which are unset until this call.
            InitializeComponent();
        }
    }
}
