/*
 * Page code that loads its XAML layout, then calls the iPhone X border helper with false.
 */
using Warehouse.ViewModels.SalesOrder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Warehouse.Helpers;

namespace Warehouse.Pages.SalesOrder
{
    public partial class SalesOrderListPage : ContentPage
    {
        public SalesOrderListPage()
        {
            // Builds the controls declared in XAML, so it runs before the border helper.
            InitializeComponent();

            this.SetupIPhoneXBorders(false);

        }
    }
}
