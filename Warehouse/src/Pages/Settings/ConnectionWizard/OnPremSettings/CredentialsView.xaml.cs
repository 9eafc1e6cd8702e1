/*
 * Xamarin.Forms content view whose layout is defined in its partial XAML counterpart.
 */
using Warehouse.ViewModels.Settings.ConnectionWizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings.ConnectionWizard.OnPremSettings
{
	public partial class CredentialsView : ContentView
	{
		public CredentialsView ()
		{
			// Loads the XAML-declared controls; they are unusable before this call.
			InitializeComponent ();
		}
	}
}
