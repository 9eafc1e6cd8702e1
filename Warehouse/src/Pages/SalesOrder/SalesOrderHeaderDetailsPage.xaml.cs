using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.SalesOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesOrderHeaderDetailsPage : ContentPage
    {
        /// <summary>
        /// Sets no BindingContext; callers must assign the SalesOrderHeaderDetailsViewModel the
        /// compiled bindings expect.
        /// </summary>
        public SalesOrderHeaderDetailsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
        }
    }
}
