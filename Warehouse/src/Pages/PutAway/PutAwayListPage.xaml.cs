/*
 * Code-behind for a XAML-compiled put-away list page; its constructor loads the markup, then calls
 * SetupIPhoneXBorders with false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZXing.Net.Mobile.Forms;

using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.ViewModels.PutAway;

namespace Warehouse.Pages.PutAway
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PutAwayListPage : ContentPage
	{
		public PutAwayListPage ()
		{
			// InitializeComponent builds the controls declared in the XAML, so it must run before
			// any code uses them.
			InitializeComponent ();
			this.SetupIPhoneXBorders (false);
		}
	}
}
