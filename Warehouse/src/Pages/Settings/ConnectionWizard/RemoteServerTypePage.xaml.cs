using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RemoteServerTypePage : ContentPage
    {
        /// <summary>
        /// Sets no BindingContext; the XAML bindings expect a RemoteServerTypeViewModel.
        /// </summary>
        public RemoteServerTypePage()
        {
            InitializeComponent();

            this.SetupIPhoneXBorders(false);
        }
    }
}
