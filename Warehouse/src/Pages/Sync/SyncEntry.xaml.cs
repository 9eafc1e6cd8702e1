/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in compiled XAML.
 */
using Warehouse.Services.Sync;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Sync {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyncEntry : ContentView
	{

		public SyncEntry() {
			// Builds the view's XAML-declared elements, which exist only after this call.
			InitializeComponent();
		}

	}

}
