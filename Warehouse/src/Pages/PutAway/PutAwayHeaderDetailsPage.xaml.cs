/*
 * Loads the page's XAML layout, then calls SetupIPhoneXBorders with false on the new page.
 */
using Warehouse.Helpers;
using Xamarin.Forms;

namespace Warehouse.Pages.PutAway
{
    public partial class PutAwayHeaderDetailsPage : ContentPage
    {
        public PutAwayHeaderDetailsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
        }
    }
}
