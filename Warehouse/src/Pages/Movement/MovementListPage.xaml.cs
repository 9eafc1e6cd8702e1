/*
 * Code-behind for a Xamarin.Forms page that builds its compiled XAML layout, then applies a border
 * helper.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Warehouse.Helpers;

namespace Warehouse.Pages.Movement
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MovementListPage : ContentPage
	{
		public MovementListPage ()
		{
			InitializeComponent ();
            // Called after InitializeComponent, so the XAML content already exists when the helper
            // runs.
            this.SetupIPhoneXBorders (false);
        }
	}
}
