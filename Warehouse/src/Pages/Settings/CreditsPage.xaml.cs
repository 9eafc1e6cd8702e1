using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditsPage : ContentPage
    {
        /// <summary>
        /// The libraries and art the app is built with; the page has nothing to bind.
        /// </summary>
        public CreditsPage()
        {
            InitializeComponent();

            this.SetupIPhoneXBorders(false);
        }
    }
}
