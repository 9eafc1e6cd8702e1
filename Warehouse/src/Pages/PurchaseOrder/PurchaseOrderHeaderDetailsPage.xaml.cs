/*
 * Page whose constructor loads its XAML-defined layout, then applies the iPhone X border setup to
 * itself.
 */
using Warehouse.Helpers;
using Xamarin.Forms;

namespace Warehouse.Pages.PurchaseOrder
{
    public partial class PurchaseOrderHeaderDetailsPage : ContentPage
    {
        public PurchaseOrderHeaderDetailsPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so it acts on the page once its XAML content is
            // loaded.
            ContentPageExtension.SetupIPhoneXBorders(this, false);
        }
    }
}
