/*
 * Drives the login screen: it exposes the connection credentials held in
 * AppSettings.ConnectionSettings, flags for the connection type, a company list and the commands
 * the view binds to. A login first runs a Microsoft 365 sign-in when the server type is Online,
 * then checks the fields and downloads companies with retries. When the connection checksum has
 * changed it cleans up local data, then syncs locations and server settings, moves to the home
 * page and starts a full download. ControlsEnabled gates every command except
 * RefreshCompaniesCommand, and SetConnecting flips it around network work along with the activity
 * indicator. ViewIsAppearing reloads companies and visibility flags from the local realm unless a
 * Microsoft 365 login is under way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using MvvmHelpers.Commands;
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Resources;
using Warehouse.Services.Sync;
using Warehouse.ViewModels.Sync;
using Xamarin.Forms;

namespace Warehouse.ViewModels
{
    class LoginViewModel : WarehouseBaseViewModel
    {
        private string _version;
        private string _errorMessage;
        private bool _controlsEnabled;
        private bool _reloadVisible;
        private bool _isDemoEnvironment;
        private bool _isOnlineEnvironment;
        private bool _isOnPremEnvironment;
        private bool _isLoggedIn365;
        private bool _clearCredentialsVisible;
        private bool _activityIndicatorVisible;
        private bool _errorLabelVisible;

        private List<Company> _companies;
        private Company _selectedCompany;

        /// <summary>
        /// Username and Password read and write straight through this shared settings object, so
        /// text typed in the fields changes AppSettings at once. SaveConnectionSettings is what
        /// persists those changes.
        /// </summary>
        public ConnectionSettings ConnectionSettings => AppSettings.ConnectionSettings;
        public string Version { get => _version; set { if (_version == value) return; _version = value; RaisePropertyChanged(nameof(Version)); } }

        public string Username
        {
            get => ConnectionSettings.Username;
            set
            {
                // The reload option appears only on non-demo, non-Online connections, so an edited
                // username or password can be reverted with RestoreCredentials. For demo and
                // Online the option is hidden.
                if (Username == value) return;
                ReloadVisible = ConnectionSettings.RemoteServerType != RemoteServerTypeId.DEMO
                                && ConnectionSettings.RemoteServerType != RemoteServerTypeId.Online;
                ConnectionSettings.Username = value;
                RaisePropertyChanged(nameof(Username));
            }
        }
        public string Password
        {
            get => ConnectionSettings.Password;
            set
            {
                if (Password == value) return;
                ReloadVisible = ConnectionSettings.RemoteServerType != RemoteServerTypeId.DEMO
                                && ConnectionSettings.RemoteServerType != RemoteServerTypeId.Online;
                ConnectionSettings.Password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (_errorMessage == value) return;
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorLabelVisible));
                RaisePropertyChanged(nameof(ErrorMessage));
                // The label's visibility follows the text: a null or empty message hides it, and
                // SetConnecting(true) sets null.
                ErrorLabelVisible = !string.IsNullOrEmpty(_errorMessage);
            } 
        }

        public bool ControlsEnabled
        {
            get => _controlsEnabled;
            set
            {
                if (_controlsEnabled == value) return;
                _controlsEnabled = value;
                // Each command getter builds a new command object. Raising PropertyChanged for
                // them makes bindings fetch fresh instances whose CanExecute reads the new
                // ControlsEnabled value.
                RaisePropertyChanged(nameof(LoginCommand));
                RaisePropertyChanged(nameof(LogIntoMicrosoft365Command));
                RaisePropertyChanged(nameof(RestoreCredentialsCommand));
                RaisePropertyChanged(nameof(GoToSettingsCommand));
                RaisePropertyChanged(nameof(ClearCredentialsCommand));
                RaisePropertyChanged(nameof(GoToConnectionSetupCommand));
                RaisePropertyChanged(nameof(ShowCompaniesPickerCommand));
                RaisePropertyChanged(nameof(ControlsEnabled));
            }
        }

        public bool ReloadVisible { get => _reloadVisible; set { if (_reloadVisible == value) return; _reloadVisible = value; RaisePropertyChanged(nameof(ReloadVisible)); } }
        public bool IsDemoEnvironment { get => _isDemoEnvironment; set { if (_isDemoEnvironment == value) return; _isDemoEnvironment = value; RaisePropertyChanged(nameof(IsDemoEnvironment)); } }
        public bool IsOnlineEnvironment { get => _isOnlineEnvironment; set { if (_isOnlineEnvironment == value) return; _isOnlineEnvironment = value; RaisePropertyChanged(nameof(IsOnlineEnvironment)); } }
        public bool IsOnPremEnvironment { get => _isOnPremEnvironment; set { if (_isOnPremEnvironment == value) return; _isOnPremEnvironment = value; RaisePropertyChanged(nameof(IsOnPremEnvironment)); } }
        /// <summary>
        /// Read live from ADALAuthentication on every access; there is no backing field or change
        /// notification.
        /// </summary>
        public bool O365LoginInProcess => ADALAuthentication.LoginInProcess;
        public bool ClearCredentialsVisible { get => _clearCredentialsVisible; set { if (_clearCredentialsVisible == value) return; _clearCredentialsVisible = value; RaisePropertyChanged(nameof(ClearCredentialsVisible)); } }
        public bool ActivityIndicatorVisible { get => _activityIndicatorVisible; set { if (_activityIndicatorVisible == value) return; _activityIndicatorVisible = value; RaisePropertyChanged(nameof(ActivityIndicatorVisible)); } }
        public bool ErrorLabelVisible { get => _errorLabelVisible; set { if (_errorLabelVisible == value) return; _errorLabelVisible = value; RaisePropertyChanged(nameof(ErrorLabelVisible)); } }
        public bool IsLoggedIn365 { get => _isLoggedIn365; set { if (_isLoggedIn365 == value) return; _isLoggedIn365 = value; RaisePropertyChanged(nameof(IsLoggedIn365)); } }

        /// <summary>
        /// List&lt;T&gt; uses reference equality, so assigning a newly built list always raises the
        /// change, even with identical contents.
        /// </summary>
        public List<Company> Companies { get => _companies; set { if (Equals(Companies, value)) return; _companies = value; RaisePropertyChanged(nameof(Companies)); } }
        public Company SelectedCompany { get => _selectedCompany; set { if (Equals(_selectedCompany, value)) return; _selectedCompany = value; RaisePropertyChanged(nameof(SelectedCompany)); } }

        public ICommand LoginCommand => new AsyncCommand(Login, (t) => ControlsEnabled);
        public ICommand LogIntoMicrosoft365Command => new AsyncCommand(O365Login, t => ControlsEnabled);
        public ICommand RestoreCredentialsCommand => new Xamarin.Forms.Command(RestoreCredentials, () => ControlsEnabled);
        public ICommand GoToSettingsCommand => new AsyncCommand(GoToSettings, (t) => ControlsEnabled);
        public ICommand ClearCredentialsCommand => new AsyncCommand(ClearCredentials, (t) => ControlsEnabled);
        public ICommand GoToConnectionSetupCommand => new AsyncCommand(OpenConnectionWizard, (t) => ControlsEnabled);
        public ICommand ShowCompaniesPickerCommand => new AsyncCommand(ShowCompaniesPicker, (t) => ControlsEnabled);
        /// <summary>
        /// This command has no CanExecute, so it stays usable while the other controls are
        /// disabled.
        /// </summary>
        public ICommand RefreshCompaniesCommand => new AsyncCommand(RefreshCompanies);

        public LoginViewModel()
        {
            IAppVersionProvider versionProvider = DependencyService.Get<IAppVersionProvider>();
            Version = versionProvider.AppVersion;

            // The task is discarded, so the constructor does not wait for the silent login and
            // does not observe its exceptions.
            _ = TrySilentLogin();
        }

        private async Task TrySilentLogin()
        {
            // Only Online connections not already flagged as signed in try a silent sign-in. On
            // success the visibility flags are recomputed, which refreshes IsLoggedIn365 from the
            // new token.
            if (ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online && !IsLoggedIn365)
                if(await ADALAuthentication.Instance.SilentLogin())
                    UpdateVisibleControls();
        }

        private async Task RefreshCompanies()
        {
            // For Online, an interactive Microsoft 365 login must succeed first; when it fails,
            // O365Login has already set ErrorMessage.
            if ( (IsOnlineEnvironment && !await O365Login()))
                return;

            SetConnecting(true);
            await TryDownloadCompanies();
            SetConnecting(false);
        }
        private void UpdateVisibleControls()
        {
            // DEMO and Online are matched exactly and every other server type counts as
            // on-premises. IsLoggedIn365 needs both a non-empty username and an access token.
            IsDemoEnvironment = ConnectionSettings.RemoteServerType == RemoteServerTypeId.DEMO;
            IsOnlineEnvironment = ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online;
            IsOnPremEnvironment = !(IsDemoEnvironment || IsOnlineEnvironment);
            IsLoggedIn365 = !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(ADALAuthentication.Instance.AuthResult?.AccessToken);

            // On-premises shows the button once a non-blank username is stored; Online shows it
            // only while signed in.
            bool clearCredentialsVisibleOnPrem = IsOnPremEnvironment && !string.IsNullOrWhiteSpace(ConnectionSettings.Username);
            bool clearCredentialsVisibleOnline = IsOnlineEnvironment && IsLoggedIn365;

            ClearCredentialsVisible = clearCredentialsVisibleOnPrem || clearCredentialsVisibleOnline;
        }
        private async Task ClearCredentials()
        {
            if(IsOnPremEnvironment)
                ADALAuthentication.Instance.Logout();

            // The setters write through to ConnectionSettings, so the save below persists the
            // blank credentials. ReloadVisible is reset after them because the setters can turn it
            // on for on-premises connections.
            Username = "";
            Password = "";
            ReloadVisible = false;
            await AppSettings.SaveConnectionSettings();
            UpdateVisibleControls();
        }

        private async Task Login()
        {
            if ((IsOnlineEnvironment && !await O365Login()))
                return;

            // Validation runs after the optional Microsoft 365 login, whose success has already
            // filled Username for Online.
            if (!ValidateFields())
                return;

            SetConnecting(true);

            if(await DownloadMasterDataAndCleanup())
            {
                // Settings, including the company name chosen earlier, are saved only after all
                // master data loaded.
                await AppSettings.SaveConnectionSettings();

                // The home page opens before the full download. If that download throws, the error
                // is shown, navigation is enabled and the sync page opens instead.
                await GoToPage<HomeViewModel>();

                try
                {
                    await SyncManager.DownloadAll();
                }
                catch(Exception ex)
                {
                    Helpers.AlertHelper.ShowError(ex.Message);

                    PageNavigationEnabled = true;
                    await GoToPage<SyncViewModel>();
                }
            }

            // Reached on every path past ValidateFields, so the controls come back and the
            // indicator hides after failures too.
            SetConnecting(false);
        }

        private async Task<bool> DownloadMasterDataAndCleanup()
        {
            // TryDownloadCompanies sets ErrorMessage itself when every attempt fails.
            bool masterDataDownloaded = await TryDownloadCompanies();

            if (!masterDataDownloaded)
                return false;

            // An empty company list leaves SelectedCompany null, which stops here.
            if(SelectedCompany == null)
            {
                ErrorMessage = WarehouseStrings.NoCompanySelected;
                return false;
            }

            ConnectionSettings.CompanyName = SelectedCompany.Name;

            try
            {
                await DataCleanup();

                // Locations are synced first; an empty Location table after the sync counts as a
                // failure.
                await _services.GetSyncHelperFor<Location>().Sync();

                if (!_realm.All<Location>().Any())
                {
                    ErrorMessage = WarehouseStrings.ErrorOnLocationsLoaded;
                    return false;
                }

                await _services.UpdateSettingsFromServer();

                // Both requests start before either is awaited, so they run concurrently.
                var getLabels = _services.GetOptionLabels();
                var getPrintingOptions = _services.GetPrintingOptions();
                OptionLabels = await getLabels;
                PrintingOptions = await getPrintingOptions;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from cleanup, sync or the settings calls becomes the shown message
                // and returns false, so Login stays on this page.
                ErrorMessage = ex.Message;
                return false;
            }
        }

        private async Task DataCleanup()
        {
            bool lastConnectionWasChanged = AppSettings.LastConnectionChecksum != AppSettings.ConnectionSettings.Checksum;

            // Documents are removed only when a previous checksum exists and differs. On the first
            // run the stored checksum is empty, so nothing is removed.
            if(!string.IsNullOrEmpty(AppSettings.LastConnectionChecksum) && lastConnectionWasChanged)
                await SyncManager.RemoveAllDocuments();

            await SyncManager.CleanUpTemporaryData();
            ActiveLocation = null;

            // Recording the current checksum makes the next login with the same connection skip
            // document removal.
            AppSettings.LastConnectionChecksum = AppSettings.ConnectionSettings.Checksum;
        }

        private void SetConnecting(bool connecting)
        {
            // The error is cleared only when work starts, so a message set during the work stays
            // visible after SetConnecting(false).
            if (connecting) 
                ErrorMessage = null;

            ControlsEnabled = !connecting;
            ActivityIndicatorVisible = connecting;
        }

        private bool ValidateFields()
        {
            // Online and demo skip the checks. On-premises needs a non-blank username and then a
            // non-blank password, and only the first failure is reported.
            if (IsOnlineEnvironment || IsDemoEnvironment)
                return true;

            if (string.IsNullOrWhiteSpace(Username))
            {
                ErrorMessage = WarehouseStrings.SpecifyValidUsername;
                return false;
            }
            if (string.IsNullOrWhiteSpace(Password))
            {
                ErrorMessage = WarehouseStrings.SpecifyValidPassword;
                return false;
            }

            return true;
        }

        public void RestoreCredentials()
        {
            AppSettings.ResetActiveConnectionSettings();

            // The getters read ConnectionSettings directly, so after the reset the view must be
            // told to re-read them.
            RaisePropertyChanged(nameof(Username));
            RaisePropertyChanged(nameof(Password));

            ReloadVisible = false;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // During a Microsoft 365 login the reset is skipped, so it does not clear ErrorMessage
            // or re-enable controls partway through that login.
            if (!O365LoginInProcess)
                ResetAndUpdateVisibleInformation();

            base.ViewIsAppearing(sender, e);
        }

        private async Task<bool> O365Login()
        {
            bool success = true;
            ADALAuthentication adal = ADALAuthentication.Instance;
            // Each result code maps to an outcome. Succesfull counts as success, Denied and
            // Canceled get their own messages, and any other code is formatted into the generic
            // O365Error text.
            AuthenticationResultCode result = await adal.Login();

            if (result == AuthenticationResultCode.Succesfull)
            {
                // Goes through the Username setter, which also sets ReloadVisible to false when
                // the server type is Online.
                Username = adal.AuthResult?.UserInfo?.DisplayableId ?? "";
                Password = "";
            }
            else if (result == AuthenticationResultCode.Denied)
            {
                success = false;
                ErrorMessage = WarehouseStrings.O365DeniedError;
            }
            else if (result == AuthenticationResultCode.Canceled)
            {
                success = false;
                ErrorMessage = WarehouseStrings.O365CancelledError;
            }
            else
            {
                success = false;
                ErrorMessage = string.Format(WarehouseStrings.O365Error, result);
            }

            // Runs for every outcome, so IsLoggedIn365 and the clear-credentials button match the
            // latest token state.
            UpdateVisibleControls();
            return success;
        }

        public void ResetAndUpdateVisibleInformation()
        {
            // Companies come from the local realm, sorted by name. The saved CompanyName is kept
            // if present, otherwise the first company is chosen, and an empty list leaves null.
            Companies = _realm.All<Company>().OrderBy(co => co.Name).ToList();
            SelectedCompany = Companies.FirstOrDefault(co => co.Name == AppSettings.ConnectionSettings.CompanyName) ?? Companies.FirstOrDefault();

            // UpdateVisibleControls at the end recomputes this from RemoteServerType.
            IsDemoEnvironment = AppSettings.DemoEnabled;
            ControlsEnabled = true;
            ActivityIndicatorVisible = false;
            ErrorMessage = null;
            RaisePropertyChanged(nameof(Username));
            RaisePropertyChanged(nameof(Password));
            RaisePropertyChanged(nameof(ConnectionSettings));

            UpdateVisibleControls();
        }

        private async Task<bool> TryDownloadCompanies()
        {
            Exception lastException = null;
            bool connectionSuccessful = false;
            int connectionAttempts = 0;

            // Attempt budget: DEMO gets 3, Online 1 and any other type 2. For example, an
            // on-premises server that throws twice ends with connectionAttempts 2 and reports the
            // second exception.
            int maxConnectionAttempts = ConnectionSettings.RemoteServerType == RemoteServerTypeId.DEMO ? 3 : ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online ? 1 : 2;
            // Captured before the download because Companies is replaced afterwards. The company
            // is then reselected by name, falling back to the first company if that name is gone.
            string selectedCompanyName = SelectedCompany?.Name;

            while (!connectionSuccessful && connectionAttempts < maxConnectionAttempts)
            {
                try
                {
                    await _services.DownloadCompanies();

                    // Setting the flag ends the loop, so a success on any attempt stops further
                    // calls.
                    connectionSuccessful = true;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    connectionAttempts++;
                }
            }

            if (connectionSuccessful)
            {
                Companies = _realm.All<Company>().OrderBy(co => co.Name).ToList();

                SelectedCompany = Companies.FirstOrDefault(co => co.Name == selectedCompanyName) ?? Companies.FirstOrDefault();
            }
            else
                ErrorMessage = lastException?.Message ?? "Error desconocido";

            return connectionSuccessful;
        }

        private async Task ShowCompaniesPicker()
        {
            SetConnecting(true);

            // The list is refreshed before the picker opens, so it shows what the server currently
            // returns.
            bool success = await TryDownloadCompanies();

            SetConnecting(false);
            
            if (!success)
                return;

            var names = Companies.Select(co => co.Name).ToArray();
            var selectedCompanyName = await CoreMethods.DisplayActionSheet(WarehouseStrings.Companies, WarehouseStrings.Cancel, null, names);

            // The action sheet returns the chosen name, the cancel text or null, and only a real
            // company name changes the selection.
            if(selectedCompanyName != null && selectedCompanyName != WarehouseStrings.Cancel)
                SelectedCompany = Companies.FirstOrDefault(co => co.Name == selectedCompanyName);
        }
    }
}
