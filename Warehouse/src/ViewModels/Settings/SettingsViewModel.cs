/*
 * Backs the settings screen, exposing app preferences as bindable properties that mostly read and
 * write the shared AppSettings directly rather than backing fields. The constructor builds the
 * choice lists for language, adding units on barcode and barcode alerts from localized strings,
 * and the selected-option properties map between those strings and enum settings. The connection
 * checksum is captured at construction and compared when the view disappears, so a connection
 * changed in the wizard sends navigation back to the root page. Changing the language switches the
 * string culture, refreshes sync descriptions and resets the main page to login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Resources;
using Warehouse.Services.Sync;
using Xamarin.Forms;

namespace Warehouse.ViewModels.Settings
{
	public class SettingsViewModel : WarehouseBaseViewModel
	{
		private string _navService;
		/// <summary>
		/// Connection checksum taken at construction and compared on disappearing to detect a
		/// connection change.
		/// </summary>
		private string _initialConnectionChecksum;
		private bool _useCameraByDefaultEnabled;
		private string _passwordSettings;
		private ICommand _onServerSettingsCommand;
		private ICommand _goToCreditsCommand;
		private List<Language> _languages;
		private List<string> _addingUnitsOnBarcodeOptions;
		private List<string> _barcodeAlertOptions;

		public bool ManualSelection
        {
            get => AppSettings.ManualSelection;
            set
            {
                if (ManualSelection == value) return;
                AppSettings.ManualSelection = value;
                RaisePropertyChanged(nameof(ManualSelection));
            }
        }
		
		public Language SelectedLanguage
		{
			// Falls back to the first entry, the default language, when the stored id matches no
			// entry.
			get => Languages.FirstOrDefault(lng => lng.Id == AppSettings.Language) ?? Languages.FirstOrDefault();
			set
			{
				if (Equals(SelectedLanguage, value)) return;
				// Nothing is stored here: DoChangeLanguage writes the setting and the getter reads
				// it back, while a null value is ignored there.
				DoChangeLanguage(value);
				RaisePropertyChanged();
			}
		}
		
		public string SelectedAddUnitsOnBarcodeOption
		{
			get
			{
				// Any value other than Always or Auto, including None, is shown as Never.
				switch (AppSettings.AddingUnitsOnBarcode)
				{
					case AddUnitOnBarcodeOption.Always:
						return WarehouseStrings.Always;
					case AddUnitOnBarcodeOption.Auto:
						return WarehouseStrings.AutoAddUnitsOnBarcode;
					default:
						return WarehouseStrings.Never;

				}
			}
			set
			{
				if (string.Equals(SelectedAddUnitsOnBarcodeOption, value, StringComparison.Ordinal)) return;
				// Compares against the current localized strings; any other text, Never included,
				// stores None.
				if (value == WarehouseStrings.Always)
				{
					AppSettings.AddingUnitsOnBarcode = AddUnitOnBarcodeOption.Always;
				}
				else if (value == WarehouseStrings.AutoAddUnitsOnBarcode)
				{
					AppSettings.AddingUnitsOnBarcode = AddUnitOnBarcodeOption.Auto;
				}
				else
				{
					AppSettings.AddingUnitsOnBarcode = AddUnitOnBarcodeOption.None;
				}
				RaisePropertyChanged(nameof(SelectedAddUnitsOnBarcodeOption));
			}
		}

		public string PasswordSettings
        {
			get => _passwordSettings;
            set
            {
                if (string.Equals(_passwordSettings, value, StringComparison.Ordinal)) return;
                _passwordSettings = value;
                RaisePropertyChanged(nameof(PasswordSettings));
				// Any distinct value is passed on after notifying, including the one loaded at
				// startup, which is written back to AppSettings.
				AppSettings.SetSettingsPassword(value);
            }
        }		

        public int Timeout
		{
			get => AppSettings.ConnectionSettings.Timeout;
			set
			{
				if (Timeout == value) return;
				AppSettings.ConnectionSettings.Timeout = value;
				// The save is started without being awaited, so the change is raised before saving
				// finishes.
				AppSettings.SaveConnectionSettings();
				RaisePropertyChanged();
			}
		}

		public bool Enabled128
        {
			get => AppSettings.Enabled128;
            set
            {
                if (Enabled128 == value) return;
                AppSettings.Enabled128 = value;
                RaisePropertyChanged(nameof(Enabled128));
            }
        }

		public bool UseCameraByDefault
		{
			get => AppSettings.UseCameraByDefault;
			set
			{
				if (UseCameraByDefault == value) return;
				AppSettings.UseCameraByDefault = value;
				// The permission check is not awaited; if access is denied it later sets this
				// property back to false.
				CheckUseDefaultCameraPermissions();
				RaisePropertyChanged();
			}
		}

		public bool UseCameraByDefaultEnabled
		{
			get => _useCameraByDefaultEnabled;
			set
			{
				if (_useCameraByDefaultEnabled == value) return;
				_useCameraByDefaultEnabled = value;
				RaisePropertyChanged();
			}
		}

		public bool IgnoreLeadingZeros
		{
			get => AppSettings.IgnoreLeadingZeros;
			set
			{
				if (IgnoreLeadingZeros == value) return;
				AppSettings.IgnoreLeadingZeros = value;
				RaisePropertyChanged();
			}
		}

		public bool ShowPendingQuantity
		{
			get => AppSettings.ShowPendingQuantity;
			set
			{
				if (ShowPendingQuantity == value) return;
				AppSettings.ShowPendingQuantity = value;
				RaisePropertyChanged();
			}
		}

		public string NavService
		{
			get => _navService;
			set
			{
				if (string.Equals(_navService, value, StringComparison.Ordinal)) return;
				_navService = value;
				RaisePropertyChanged();
			}
		}

		public ICommand OnServerSettingsCommand
		{
			get => _onServerSettingsCommand;
			set
			{
				if (Equals(_onServerSettingsCommand, value)) return;
				_onServerSettingsCommand = value;
				RaisePropertyChanged();
			}
		}

		public ICommand GoToCreditsCommand
		{
			get => _goToCreditsCommand;
			set
			{
				if (Equals(_goToCreditsCommand, value)) return;
				_goToCreditsCommand = value;
				RaisePropertyChanged();
			}
		}

		public List<Language> Languages
		{
			get => _languages;
			set
			{
				if (Equals(Languages, value)) return;
				_languages = value;

				// SelectedLanguage is derived from this list, so it is notified as well.
				RaisePropertyChanged(nameof(SelectedLanguage));
				RaisePropertyChanged(nameof(Languages));
			}
		}

		public List<string> AddingUnitsOnBarcodeOptions
		{
			get => _addingUnitsOnBarcodeOptions;
			set
			{
				if (Equals(AddingUnitsOnBarcodeOptions, value)) return;
				_addingUnitsOnBarcodeOptions = value;

				RaisePropertyChanged(nameof(AddingUnitsOnBarcodeOptions));
			}
		}

		public List<string> BarcodeAlertOptions
		{
			get => _barcodeAlertOptions;
			set
			{
				if (Equals(BarcodeAlertOptions, value)) return;
				_barcodeAlertOptions = value;

				RaisePropertyChanged(nameof(BarcodeAlertOptions));
			}
		}

		public string SelectedBarcodeAlertOption
		{
			get
			{
				// Unrecognized values fall back to the beep text, so the getter always returns one
				// of the three options.
				switch (AppSettings.BarcodeAlert)
				{
					case BarcodeAlertOption.Beep:
						return WarehouseStrings.AlertBeep;
					case BarcodeAlertOption.Vibrate:
						return WarehouseStrings.AlertVibrate;
					case BarcodeAlertOption.Both:
						return WarehouseStrings.AlertBoth;
					default:
						return WarehouseStrings.AlertBeep;
				}

			}
			set
			{
				if (string.Equals(SelectedBarcodeAlertOption, value, StringComparison.Ordinal)) return;
				// Any text other than Both or Vibrate stores Beep.
				if (value == WarehouseStrings.AlertBoth)
				{
					AppSettings.BarcodeAlert = BarcodeAlertOption.Both;
				}
				else if (value == WarehouseStrings.AlertVibrate)
				{
					AppSettings.BarcodeAlert = BarcodeAlertOption.Vibrate;
				}
				else
				{
					AppSettings.BarcodeAlert = BarcodeAlertOption.Beep;
				}
				RaisePropertyChanged(nameof(SelectedBarcodeAlertOption));
			}
		}

		public SettingsViewModel()
		{
			// Captured first, so later edits made through the wizard can be detected on
			// disappearing.
			_initialConnectionChecksum = AppSettings.ConnectionSettings.Checksum;
			// Only the default entry is localized; the other language names are fixed native
			// names.
			Languages = new List<Language>
			{
				new Language { Id = LanguageId.Default, Name = WarehouseStrings.DefaultLanguage },
				new Language { Id = LanguageId.English, Name = "English" },
				new Language { Id = LanguageId.Spanish, Name = "Español" },
				new Language { Id = LanguageId.Catalan, Name = "Català" },
			};
			AddingUnitsOnBarcodeOptions = new List<string>
			{
				WarehouseStrings.AutoAddUnitsOnBarcode,
				WarehouseStrings.Always,
				WarehouseStrings.Never,
			};
			BarcodeAlertOptions = new List<string>
			{
				WarehouseStrings.AlertBeep,
				WarehouseStrings.AlertVibrate,
				WarehouseStrings.AlertBoth,
			};


			OnServerSettingsCommand = new Command(() => OpenConnectionWizard());
			GoToCreditsCommand = new Command(() => ShowCredits());

			
			// With no camera on the device, a stored use-camera preference is switched off through
			// the setter, which saves false and skips the permission check.
			UseCameraByDefaultEnabled = DependencyService.Get<ICameraHelper>().IsCameraAvailable();
			if (!UseCameraByDefaultEnabled && UseCameraByDefault)
			{
				UseCameraByDefault = false;
			}

			UpdateNavServiceName();
			// Not awaited, so the password field fills in once the stored value has been read.
			LoadSettingsPassword();
		}

		#region overrides

		protected override void ViewIsAppearing(object sender, EventArgs e)
		{
			// Refreshed on each appearance, so a server changed in the wizard shows on return.
			UpdateNavServiceName();
			base.ViewIsAppearing(sender, e);
		}

		protected override void ViewIsDisappearing(object sender, EventArgs e)
		{
			base.ViewIsDisappearing(sender, e);
			// A changed checksum means the connection was edited, so navigation returns to the
			// root; the pop is not awaited.
			if (_initialConnectionChecksum != AppSettings.ConnectionSettings.Checksum)
			{
				CoreMethods.PopToRoot(animate: true);
			}
		}

		#endregion
		
		public async Task ShowCredits()
		{
			await this.GoToPage<CreditsViewModel>();
		}

		private void UpdateNavServiceName()
		{
			var connectionSettings = AppSettings.ConnectionSettings;
			// Demo shows a fixed label; otherwise the server instance name is shown, and an online
			// connection with an empty instance shows 'production'.
			if (connectionSettings.RemoteServerType == RemoteServerTypeId.DEMO)
			{
				NavService = WarehouseStrings.DemoEnvironment;
				return;
			}

			NavService = connectionSettings.ServerInstance;
			if (string.IsNullOrEmpty(NavService) && connectionSettings.RemoteServerType == RemoteServerTypeId.Online)
			{
				NavService = "production";
			}
		}

		public void DoChangeLanguage(Language language)
		{
			// A null or unchanged language does nothing, so selecting the current entry again does
			// not reset the main page.
			if (language == null || language.Id == AppSettings.Language) return;
			AppSettings.Language = language.Id;

			// The string culture follows the newly stored setting before descriptions are
			// refreshed and the login page replaces the main page.
			WarehouseStrings.Culture = AppSettings.ActiveCultureInfo;
			SyncManager.UpdateDescriptions();
			((App)Application.Current).SetLoginAsMainPage();
		}

		public void DoChangeAddUnitsOnBarcode(string option)
		{
			SelectedAddUnitsOnBarcodeOption = option;
		}

		public async Task LoadSettingsPassword()
        {            
			PasswordSettings = await AppSettings.GetSettingsPassword();              
        }
		
		public async Task CheckUseDefaultCameraPermissions()
		{
			// Nothing to check while the preference is off; this also ends the second call made
			// when the setter below turns it off.
			if(!AppSettings.UseCameraByDefault)
			{
				return;
			}
			if(!await DependencyService.Get<ICameraHelper>().CheckCameraAccess())
			{
				// On denied access the user is warned and the preference is turned off through the
				// property, which notifies the view.
				AlertHelper.ShowWarning(WarehouseStrings.NoCameraAccess, false);
				UseCameraByDefault = false;
			}
		}
	}
}
