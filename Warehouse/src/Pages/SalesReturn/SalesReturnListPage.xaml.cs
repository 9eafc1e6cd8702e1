/*
 * Code-behind for a compiled-XAML Xamarin.Forms page that builds its layout, then applies the
 * iPhone X border setup.
 */
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Warehouse.ViewModels.SalesReturn;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.SalesReturn
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesReturnListPage : ContentPage
    {
        public SalesReturnListPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the page's XAML content already exists when this
            // setup acts on it.
            this.SetupIPhoneXBorders(false);
        }
    }
}
