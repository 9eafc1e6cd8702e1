/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.AdHocMovements
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlaceLine : ContentView
	{
		public PlaceLine()
		{
			// Builds the XAML-defined children; named elements are unset until this runs.
			InitializeComponent ();
          
		}
	}
}
