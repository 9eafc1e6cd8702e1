/*
 * Xamarin.Forms content view; its constructor just calls InitializeComponent to build the
 * XAML-declared layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    public partial class DocumentListCachedDataWarning : ContentView
    {
        public DocumentListCachedDataWarning()
        {
            InitializeComponent();
        }
    }
}
