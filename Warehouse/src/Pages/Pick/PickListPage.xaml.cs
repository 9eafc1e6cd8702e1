/*
 * Code-behind that builds the pick list page from its compiled XAML, then applies the helper's
 * iPhone X border setup.
 */
using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Pick
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickListPage : ContentPage
    {
        public PickListPage()
        {
            InitializeComponent();

            // Called after InitializeComponent, once the XAML-defined content exists.
            this.SetupIPhoneXBorders(false);
        }
    }
}
