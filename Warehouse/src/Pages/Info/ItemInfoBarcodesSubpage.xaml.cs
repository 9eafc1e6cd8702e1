/*
 * Code-behind for a XAML-compiled content page whose constructor only loads its markup-defined
 * layout.
 */
using Warehouse.Controls;
using Warehouse.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemInfoBarcodesSubpage : ContentPage
    {
        public ItemInfoBarcodesSubpage()
        {
            // Builds the page from its XAML; named elements are unset before this call.
            InitializeComponent();
        }
    }
}
