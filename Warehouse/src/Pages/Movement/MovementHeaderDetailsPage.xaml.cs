using Warehouse.Helpers;
using Warehouse.ViewModels.Movement;
using Xamarin.Forms;

namespace Warehouse.Pages.Movement
{
    public partial class MovementHeaderDetailsPage : ContentPage
    {
        /// <summary>
        /// Compiled bindings in the XAML expect a MovementHeaderDetailsViewModel as BindingContext.
        /// </summary>
        public MovementHeaderDetailsPage()
        {
            // Builds the XAML layout, so it runs before the padding setup below.
            InitializeComponent();

            // Painfull code to detect if its iPhone X and setup the header and bottom paddings
            this.SetupIPhoneXBorders(false);
        }
    }
}
