/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML, then applies
 * SetupIPhoneXBorders(false).
 */
using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, once the XAML-defined content exists.
            this.SetupIPhoneXBorders(false);
        }
    }
}
