/*
 * Content page whose constructor builds its compiled XAML layout, then calls the
 * SetupIPhoneXBorders extension with false.
 */
using Warehouse.Helpers;
using Warehouse.Services;
using Warehouse.ViewModels.SalesReturn;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.SalesReturn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesReturnHeaderDetailsPage : ContentPage
    {
        public SalesReturnHeaderDetailsPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML-built content already exists when this
            // is called.
            this.SetupIPhoneXBorders(false);
        }
    }
}
