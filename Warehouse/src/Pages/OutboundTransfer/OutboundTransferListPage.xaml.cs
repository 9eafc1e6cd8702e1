/*
 * Xamarin.Forms page that builds its compiled XAML, then applies the iPhone X border setup with
 * false.
 */
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.OutboundTransfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutboundTransferListPage : ContentPage
    {
        public OutboundTransferListPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent, once the XAML content exists.
            this.SetupIPhoneXBorders(false);
        }
    }
}
