/*
 * Code-behind for a content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListGroupHeader : ContentView
    {
        public ListGroupHeader()
        {
            // Builds the child elements declared in the paired XAML; without this call the view
            // stays empty.
            InitializeComponent();
        }
    }
}
