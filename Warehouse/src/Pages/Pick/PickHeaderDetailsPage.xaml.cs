/*
 * Builds the pick header details page from its XAML, then applies the SetupIPhoneXBorders helper
 * with false.
 */
using Warehouse.Helpers;
using Warehouse.ViewModels.Pick;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Pick
{
    /// <summary>
    /// Pick header details page.
    /// </summary>
    public partial class PickHeaderDetailsPage : ContentPage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PickHeaderDetailsPage()
        {
            // Loads the XAML-declared layout before the border helper below runs.
            InitializeComponent();

            this.SetupIPhoneXBorders(false);
        }
    }
}
