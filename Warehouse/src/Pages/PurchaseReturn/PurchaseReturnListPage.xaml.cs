/*
 * Code-behind for a page that builds its compiled XAML layout, then calls the iPhone X border
 * setup with false.
 */
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Warehouse.ViewModels.Common;
using Warehouse.ViewModels.PurchaseReturn;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.PurchaseReturn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PurchaseReturnListPage : ContentPage
	{
        public PurchaseReturnListPage()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the page's XAML content already exists when
            // this runs.
            this.SetupIPhoneXBorders(false);
        }
	}
}
