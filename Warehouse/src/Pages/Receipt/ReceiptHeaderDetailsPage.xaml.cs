/*
 * Receipt header details page whose constructor loads its compiled XAML layout and then applies
 * the helper's iPhone X border setup.
 */
using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Receipt
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptHeaderDetailsPage : ContentPage
    {
        public ReceiptHeaderDetailsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
        }
    }
}
