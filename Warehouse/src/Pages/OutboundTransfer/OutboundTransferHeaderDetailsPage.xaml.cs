/*
 * Code-behind for an outbound transfer header details page that loads its compiled XAML layout,
 * then applies the iPhone X border helper with false.
 */
using Warehouse.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.OutboundTransfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutboundTransferHeaderDetailsPage : ContentPage
    {
        public OutboundTransferHeaderDetailsPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the page's XAML-defined content already exists
            // when this extension method is applied.
            this.SetupIPhoneXBorders(false);
        }
    }
}
