/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Warehouse.Models;

namespace Warehouse.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    public partial class StockInfoLPNContent : ContentView
    {
        public StockInfoLPNContent()
        {
            // Builds the XAML-defined children; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
