/*
 * Code-behind for a Xamarin.Forms page whose content is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Info
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemInfoDocumentsSubpage : ContentPage
    {
        public ItemInfoDocumentsSubpage()
        {
            // Loads the XAML layout; named controls stay null until this call runs.
            InitializeComponent();
        }
    }
}
