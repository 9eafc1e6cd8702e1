/*
 * Reusable Xamarin.Forms view whose constructor only loads the layout declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    public partial class DocumentListActions : ContentView
    {
        public DocumentListActions()
        {
            InitializeComponent();
        }
    }
}
