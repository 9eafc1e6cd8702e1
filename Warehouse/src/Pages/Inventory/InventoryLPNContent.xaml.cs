/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Warehouse.Helpers;
using Warehouse.Models;

namespace Warehouse.Pages.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryLPNContent : ContentView
	{
        public InventoryLPNContent()
        {
			// Builds the XAML-defined child elements; any later constructor code touching them
			// must follow this.
			InitializeComponent();
		}
    }
}
