/*
 * Constructs the DocumentLineParent view by loading its XAML layout, which is compiled at build
 * time.
 */
using Warehouse.Models.Questionnaires;
using Warehouse.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentLineParent : ContentView
    {
        public DocumentLineParent()
        {
            // Must run before any code uses elements named in the XAML, or they are still null.
            InitializeComponent();
        }
    }
}
