/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Warehouse.Controls;
using Warehouse.ViewModels.Info;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemSearchPage : ContentPage
    {
        public ItemSearchPage()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
