/*
 * Code-behind for a Xamarin.Forms view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.AdHocMovements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakeLine : ContentView
    {
        public TakeLine()
        {
            // Builds the child controls declared in the XAML; before this call they do not exist.
            InitializeComponent();
        }
    }
}
