/*
 * A popup page that records which entry field has focus by setting the bindable
 * ActiveScanningValue, so bindings see whether lot, serial, expiration or the plain barcode is the
 * current target. A tap outside the popup runs the cancel button's command.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BarcodePopup : Rg.Plugins.Popup.Pages.PopupPage
	{

		public static readonly BindableProperty ActiveScanningValueProperty =
		BindableProperty.Create("ActiveScanningValue", typeof(BarcodeToolbarItem.ScanningValue), typeof(BarcodePopup), null);


		public BarcodeToolbarItem.ScanningValue ActiveScanningValue
		{
			get { return (BarcodeToolbarItem.ScanningValue)GetValue(ActiveScanningValueProperty); }
			set
			{
  				// An unchanged value returns early, so refocusing the same field sets nothing and
  				// raises no notification.
  				if (ActiveScanningValue == value)

				{
					return;
				}

				SetValue(ActiveScanningValueProperty, value);
				OnPropertyChanged(nameof(ActiveScanningValue));
			}
		}


		public BarcodePopup ()
		{
			InitializeComponent ();
		}

		protected override bool OnBackgroundClicked()
        {
            // With no command bound, a background tap does nothing.
            if (CancelButton.Command != null)
                CancelButton.Command.Execute(null);

            // Returning false stops the popup from closing itself, leaving closing to the cancel
            // command.
            return false;
        }


        private void LotEntry_Focused(object sender, FocusEventArgs e)
        {
			ActiveScanningValue = BarcodeToolbarItem.ScanningValue.LotNo;
        }

        private void SerialEntry_Focused(object sender, FocusEventArgs e)
        {
			ActiveScanningValue = BarcodeToolbarItem.ScanningValue.SerialNo;
        }

        private void ExpirationEntry_Focused(object sender, FocusEventArgs e)
        {
			ActiveScanningValue = BarcodeToolbarItem.ScanningValue.ExpirationDate;
        }

        private void BarcodeEntry_Focused(object sender, FocusEventArgs e)
        {
			// The main barcode entry maps to Default.
			ActiveScanningValue = BarcodeToolbarItem.ScanningValue.Default;
        }
    }
}
