/*
 * Edits the on-premises connection settings held in AppSettings.ConnectionSettings. Nearly every
 * bindable property reads and writes that shared object directly and raises a change notification
 * only when the value differs. Confirming first checks server, instance, username and password,
 * switching to the tab that holds the first gap. It then downloads companies and moves to the
 * company page, showing any exception text in ErrorMessage. Typed server addresses are cut down to
 * a lower-case host, toggling Traefik resets the ports, and a scanned JSON barcode can fill every
 * field at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Models;
using Warehouse.Resources;

namespace Warehouse.ViewModels.Settings.ConnectionWizard
{
    public class OnPremSettingsViewModel : WarehouseBaseViewModel
    {
        private int _selectedTabIndex;
        private List<NavVersion> _navVersions;
        private string _errorMessage;

        public ConnectionSettings ConnectionSettings
        {
            get { return AppSettings.ConnectionSettings; }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                if (_selectedTabIndex == value) return;

                _selectedTabIndex = value;
                RaisePropertyChanged(nameof(SelectedTabIndex));
            }
        }

        public List<NavVersion> NavVersions
        {
            get { return _navVersions; }
            set
            {
                if (Equals(NavVersions, value)) return;

                _navVersions = value;
                // SelectedNavVersion's getter searches this list, so its binding is refreshed
                // along with the list.
                RaisePropertyChanged(nameof(SelectedNavVersion));
                RaisePropertyChanged(nameof(NavVersions));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;

                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public string Username
        {
            get { return ConnectionSettings.Username; }
            set
            {
                if (string.Equals(Username, value, StringComparison.Ordinal)) return;

                ConnectionSettings.Username = value;
                RaisePropertyChanged(nameof(Username));
            }
        }

        public string Password
        {
            get { return ConnectionSettings.Password; }
            set
            {
                if (string.Equals(Password, value, StringComparison.Ordinal)) return;

                ConnectionSettings.Password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        public bool UseSsl
        {
            get { return ConnectionSettings.ServerSsl; }
            set
            {
                if (UseSsl == value) return;

                ConnectionSettings.ServerSsl = value;
                RaisePropertyChanged(nameof(UseSsl));
            }
        }

        public bool UseTraefik
        {
            get { return ConnectionSettings.UseTraefik; }
            set
            {
                if (UseTraefik == value) return;

                ConnectionSettings.UseTraefik = value;
                // The new value is stored first because SetDefaultPorts reads UseTraefik to pick
                // the ports.
                SetDefaultPorts();
                RaisePropertyChanged(nameof(UseTraefik));
            }
        }

        public string Server
        {
            get { return ConnectionSettings.ServerAddress; }
            set
            {
                if (string.Equals(Server, value, StringComparison.Ordinal)) return;

                ValidateAndSetServerAddress(value);
                RaisePropertyChanged(nameof(Server));
            }
        }

        public string ServerInstance
        {
            get { return ConnectionSettings.ServerInstance; }
            set
            {
                if (string.Equals(ServerInstance, value, StringComparison.Ordinal)) return;

                ConnectionSettings.ServerInstance = value;
                RaisePropertyChanged(nameof(ServerInstance));
            }
        }

        public int ODataPort
        {
            get { return ConnectionSettings.ServerODataPort; }
            set
            {
                if (ODataPort == value) return;

                ConnectionSettings.ServerODataPort = value;
                RaisePropertyChanged(nameof(ODataPort));
            }
        }

        public int SoapPort
        {
            get { return ConnectionSettings.ServerSoapPort; }
            set
            {
                if (SoapPort == value) return;

                ConnectionSettings.ServerSoapPort = value;
                RaisePropertyChanged(nameof(SoapPort));
            }
        }

        public int Timeout
        {
            get { return ConnectionSettings.Timeout; }
            set
            {
                if (Timeout == value) return;

                ConnectionSettings.Timeout = value;
                RaisePropertyChanged(nameof(Timeout));
            }
        }

        public NavVersion SelectedNavVersion
        {
            // When the stored id is not in the list, the first entry (BC) is shown; reading never
            // changes the stored id.
            get { return NavVersions.FirstOrDefault(ver => ver.Id == ConnectionSettings.NavVersion) ?? NavVersions.FirstOrDefault(); }
            set
            {
                if (Equals(SelectedNavVersion, value)) return;

                // A null selection falls back to BC.
                ConnectionSettings.NavVersion = value?.Id ?? NavVersionId.BC;
                RaisePropertyChanged(nameof(SelectedNavVersion));
            }
        }

        public OnPremSettingsViewModel()
        {
            NavVersions = new List<NavVersion>
            {
                new NavVersion(NavVersionId.BC),

                new NavVersion(NavVersionId.Nav2018),

                new NavVersion(NavVersionId.Nav2017),

                new NavVersion(NavVersionId.Nav2016),

                new NavVersion(NavVersionId.Nav2015),

                new NavVersion(NavVersionId.Nav2013R2),

                new NavVersion(NavVersionId.Nav2013)
            };
            SelectedNavVersion = NavVersions.FirstOrDefault(ver => ver.Id == ConnectionSettings.NavVersion) ?? NavVersions.FirstOrDefault();
        }

        /// <summary>
        /// Each read builds a new command object.
        /// </summary>
        public ICommand ConfirmOnPremSettingsCommand => new AsyncCommand(ConfirmOnPremSettings);

        public ICommand BackButtonCommand => new AsyncCommand(GoBack);

        public ICommand BarcodeCommand => new Command<Barcode>(OnBarcodeRead);

        private async Task ConfirmOnPremSettings()
        {
            // Validation stops here, before any loading dialog is shown.
            if (AnyRequiredValuesMissing())
                return;

            UserDialogs.Instance.ShowLoading(WarehouseStrings.CheckingConnectionSetup);
            try
            {
                // Clears the previous error so only this attempt's outcome is displayed.
                ErrorMessage = null;
                await _services.DownloadCompanies();
                await GoToPage<CompanyViewModel>();
            }
            catch (Exception e)
            {
                // A failure in either the download or the navigation leaves the user on this page
                // with the exception message.
                ErrorMessage = e.Message;
            }
            finally
            {
                // Runs after success and failure alike, so the loading dialog is always dismissed.
                UserDialogs.Instance.HideLoading();
            }
        }

        private bool AnyRequiredValuesMissing()
        {
            // Server and instance are checked first and send the user to tab 0. Credentials are
            // checked only once both are present and send the user to tab 2.
            if (string.IsNullOrWhiteSpace(Server) || string.IsNullOrWhiteSpace(ServerInstance))
            {
                SelectedTabIndex = 0;
                ErrorMessage = WarehouseStrings.ServerAndInstanceRequired;
                return true;
            }

            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
            {
                SelectedTabIndex = 2;
                // When both username and password are blank, the username message is shown.
                ErrorMessage = string.IsNullOrWhiteSpace(Username) ? WarehouseStrings.SpecifyValidUsername : WarehouseStrings.SpecifyValidPassword;
                return true;
            }

            return false;
        }

        private void SetDefaultPorts()
        {
            // With Traefik, both ports become 443, the standard HTTPS port, and SSL is forced on.
            // Otherwise the ports become 7048 for OData and 7047 for SOAP, and SSL is left as it
            // was.
            if (UseTraefik)
            {
                ODataPort = 443;
                SoapPort = 443;
                UseSsl = true;
            }
            else
            {
                ODataPort = 7048;
                SoapPort = 7047;
            }
        }

        private void ValidateAndSetServerAddress(string server)
        {
            var newServer = server.ToLower();

            if (newServer.StartsWith("http://"))
                newServer = newServer.Substring(7, newServer.Length - 7);

            if (newServer.StartsWith("https://"))
                newServer = newServer.Substring(8, newServer.Length - 8);

            if (newServer.StartsWith("http:"))
                newServer = newServer.Substring(5, newServer.Length - 5);

            if (newServer.StartsWith("https:"))
                newServer = newServer.Substring(6, newServer.Length - 6);

            // Continuing the example, the first "/" is at index 19, so the result is
            // "bc.example.com:7048" and a port stays part of the address. A single leading slash
            // is dropped instead: "/host/x" becomes "host/x", and the rest is kept.
            var indexof = newServer.IndexOf("/");
            if (indexof > 0)
                newServer = newServer.Substring(0, indexof - 0);

            if (indexof == 0 && newServer.Length > 1)
                newServer = newServer.Substring(1, newServer.Length - 1);

            ConnectionSettings.ServerAddress = newServer;

            // Whenever normalization changed the text, for example "Host" stored as "host", the
            // view is notified again so it shows the cleaned value.
            if (server != newServer)
                RaisePropertyChanged(nameof(Server));
        }

        private void OnBarcodeRead(Barcode barcode)
        {
            // Only values starting with "{" are treated as JSON; any other scan is ignored.
            if (!barcode.Value.StartsWith("{")) return;

            try
            {
                // Deserialization or Apply errors are caught below and dropped without setting
                // ErrorMessage.
                ConnectionSetupBarcode setup = JsonConvert.DeserializeObject<ConnectionSetupBarcode>(barcode.Value);
                setup.Apply(ConnectionSettings);

                // Apply writes straight into ConnectionSettings, bypassing the setters, so every
                // bound property is announced by hand.
                RaisePropertyChanged(nameof(SelectedNavVersion));
                RaisePropertyChanged(nameof(Server));
                RaisePropertyChanged(nameof(ServerInstance));
                RaisePropertyChanged(nameof(ODataPort));
                RaisePropertyChanged(nameof(SoapPort));
                RaisePropertyChanged(nameof(UseSsl));
                RaisePropertyChanged(nameof(UseTraefik));
                RaisePropertyChanged(nameof(Username));
                RaisePropertyChanged(nameof(Password));
            }
            catch { }
        }

        public async Task GoBack()
        {
            await CoreMethods.PopPageModel(animate: true);
        }
    }
}
