/*
 * A reusable Xamarin.Forms content view whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentLineParent : ContentView
    {
        public DocumentLineParent()
        {
            // Builds the XAML-defined child elements; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
