/*
 * Code-behind for a XAML-compiled page that builds its components, then passes itself to
 * ContentPageExtension.SetupIPhoneXBorders with false.
 */
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Warehouse.Helpers;


namespace Warehouse.Pages.Shipment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShipmentListPage : ContentPage
    {
        public ShipmentListPage()
        {
            InitializeComponent();
            // Called after InitializeComponent, so the XAML-defined content already exists when
            // the helper receives the page.
            ContentPageExtension.SetupIPhoneXBorders(this, false);
        }
    }
}
