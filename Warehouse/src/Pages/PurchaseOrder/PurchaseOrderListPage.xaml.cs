/*
 * Code-behind that loads this page's XAML layout, then calls a border setup helper.
 */
using Warehouse.Helpers;
using Warehouse.ViewModels.PurchaseOrder;
using Xamarin.Forms;

namespace Warehouse.Pages.PurchaseOrder
{
    public partial class PurchaseOrderListPage : ContentPage
    {
        public PurchaseOrderListPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML-defined elements exist.
            this.SetupIPhoneXBorders(false);
        }
    }
}
