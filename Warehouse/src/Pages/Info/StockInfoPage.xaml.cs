/*
 * Code-behind for a Xamarin.Forms page that builds its XAML layout, then applies a border helper.
 */
using System.CodeDom.Compiler;
using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Info
{
    public partial class StockInfoPage : ContentPage
    {
        public StockInfoPage()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the helper works on the already loaded page.
            this.SetupIPhoneXBorders(false);
        }
    }
}
