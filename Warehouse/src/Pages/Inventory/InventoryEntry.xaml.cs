/*
 * Code-behind for a Xamarin.Forms content view laid out in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Warehouse.Pages.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryEntry : ContentView
    {
        public InventoryEntry()
        {
            // Builds the XAML content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
