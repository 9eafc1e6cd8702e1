/*
 * Code-behind for a Xamarin.Forms page that builds its XAML layout, then applies the iPhone X
 * border setup.
 */
using Warehouse.Helpers;
using Warehouse.ViewModels.InboundTransfer;
using Xamarin.Forms;

namespace Warehouse.Pages.InboundTransfer
{
    public partial class InboundTransferListPage : ContentPage
    {
        public InboundTransferListPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
        }
    }
}
