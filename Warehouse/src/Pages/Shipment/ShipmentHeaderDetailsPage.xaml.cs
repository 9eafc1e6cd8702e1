/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML, then applies the helper's
 * iPhone X border setup.
 */
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.ViewModels.Shipment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Shipment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShipmentHeaderDetailsPage : ContentPage
	{
		public ShipmentHeaderDetailsPage ()
		{
			InitializeComponent();
            // Called after InitializeComponent, so the page's XAML content already exists when the
            // border helper runs.
            this.SetupIPhoneXBorders(false);
        }
	}
}
