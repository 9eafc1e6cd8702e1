/*
 * Builds a Xamarin.Forms page from compiled XAML, then applies the shared iPhone X border setup.
 */
using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.LicensePlates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectEmptyLicensePlatePage : ContentPage
    {
        public SelectEmptyLicensePlatePage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the page's XAML content already exists.
            ContentPageExtension.SetupIPhoneXBorders(this, false);
        }
    }
}
