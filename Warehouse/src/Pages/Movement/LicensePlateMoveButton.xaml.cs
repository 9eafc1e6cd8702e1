/*
 * Page with a right-side DocumentSideMenu that a button toggles open and closed; it reruns the
 * constructor's border setup whenever QuantityPanel's visibility changes.
 */
using SlideOverKit;
using Warehouse.Helpers;
using Warehouse.Models.LicensePlates;
using Warehouse.Pages.Common;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Movement
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MovementDetailsPage : MenuContainerPage
	{
		public MovementDetailsPage()
		{
			InitializeComponent();

			this.SetupIPhoneXBorders(false);
			this.SetupRightSideMenu<DocumentSideMenu>();

			// QuantityPanel exists only after InitializeComponent, so this subscription must
			// follow it.
			QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
		}

		public void OnShowMenuButtonClicked(object sender, System.EventArgs args)
		{
			if (SlideMenu.IsShown)
				HideMenu();
			else
				ShowMenu();
		}

		private void OnQuantityPanelPropertyChanged(
			object sender,
			System.ComponentModel.PropertyChangedEventArgs evt)
		{
			// Other property changes are ignored, so the setup runs only when visibility flips.
			if (evt.PropertyName == nameof(QuantityPanel.IsVisible))
				this.SetupIPhoneXBorders(false);
		}
	}
}
