using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Small layouts keep the default look; the theme is set before InitializeComponent
            // builds the markup.
            if (App.CurrentAppLayout != AppLayout.Small)
                this.SetMaterialTheme();

            InitializeComponent();
            // Runs after InitializeComponent, once the layout exists.
            this.SetupIPhoneXBorders(false);
        }
    }
}
