/*
 * Code-behind for a reusable view whose layout comes from its paired XAML.
 */
using Warehouse.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Inventory
{
    public partial class InventoryLPNEntry : ContentView
    {
        public InventoryLPNEntry()
        {
            // Loads the XAML layout; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
