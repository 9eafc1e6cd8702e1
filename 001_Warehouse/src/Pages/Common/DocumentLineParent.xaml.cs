using Xamarin.Forms;

namespace Warehouse.Pages.Common
{
    public partial class DocumentLineParent : ContentView
    {
        public DocumentLineParent()
        {
            // Loads the paired XAML layout; without it the view stays empty.
            InitializeComponent();
        }
    }
}
