/*
 * Xamarin.Forms page whose constructor loads its compiled XAML layout and then applies the shared
 * iPhone X border setup.
 */
using FreshMvvm;
using Warehouse.Helpers;
using Warehouse.ViewModels.PurchaseReturn;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.PurchaseReturn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReturnHeaderDetailsPage : ContentPage
    {
        public PurchaseReturnHeaderDetailsPage()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the XAML-defined content is already in place
            // when the border setup runs.
            this.SetupIPhoneXBorders(false);
        }
    }
}
