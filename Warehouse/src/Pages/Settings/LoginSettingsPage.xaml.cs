/*
 * Content page whose constructor applies the material theme, builds its compiled XAML layout, then
 * sets up iPhone X borders.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Warehouse.Helpers;

namespace Warehouse.Pages.Settings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginSettingsPage : ContentPage
	{
		public LoginSettingsPage()
		{
			this.SetMaterialTheme();

			InitializeComponent();

            this.SetupIPhoneXBorders(true);
		}
	}
}
