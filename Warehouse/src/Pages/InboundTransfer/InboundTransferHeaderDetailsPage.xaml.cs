/*
 * Code-behind for a compiled XAML page that loads its layout, then applies the iPhone X border
 * setup with false.
 */
using Warehouse.Controls;
using Warehouse.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.InboundTransfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InboundTransferHeaderDetailsPage : ContentPage
    {
        public InboundTransferHeaderDetailsPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the page's XAML content already exists when
            // the border setup is applied.
            this.SetupIPhoneXBorders(false);
        }
    }
}
