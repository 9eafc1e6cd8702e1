/*
 * Code-behind for a content view whose elements are declared in XAML.
 */
using Warehouse.ViewModels.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    public partial class DocumentList : ContentView
    {
        public DocumentList()
        {
            // Builds the XAML-declared elements; named ones stay null until this runs.
            InitializeComponent();
        }
    }
}
