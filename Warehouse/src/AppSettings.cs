/*
 * Wraps Xamarin.Essentials Preferences in typed static properties. Each property reads and writes
 * its own key and returns a fixed default while the key has never been written; enum values are
 * stored as ints. Passwords go to SecureStorage and fall back to Preferences whenever
 * SecureStorage throws. The connection settings are held as one ConnectionSettings object, built
 * on first access from the private per-field preferences, with legacy server type and version
 * combinations remapped. That object is shared and changed in memory, and is only written back to
 * the per-field keys when SaveConnectionSettings is called. UpdateAvailableFeatures turns the
 * server's feature report and compatibility version into the feature flags read elsewhere.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Warehouse.Helpers;
using Warehouse.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Warehouse
{
    /// <summary>
    /// This is intended to store most settings using Xamarin.Essentials.Preferences without directly using its key values
    /// == Convert to property ==
    /// For strings:
    ///     public static string Setting
    ///     {
    ///         get { return Preferences.Get("Setting", null); }
    ///         set { Preferences.Set("Setting", value); }
    ///     }
    /// 
    /// For booleans:
    ///     public static bool Setting
    ///     {
    ///         get { return Xamarin.Essentials.Preferences.Get("Setting", false); }
    ///         set { Xamarin.Essentials.Preferences.Set("Setting", value); }
    ///     }
    /// </summary>
    public static class AppSettings
    {

        #region GENERAL OPTIONS

        /// <summary>
        /// The stored int is cast without a range check, so a value that matches none of the named
        /// languages falls to the default branch of ActiveCultureInfo.
        /// </summary>
        public static LanguageId Language
        {
            get { return (LanguageId)Preferences.Get("Language", (int)LanguageId.Default); }
            set { Preferences.Set("Language", (int)value); }
        }

        /// <summary>
        /// Option in General section of Settings
        /// </summary>
        public static AddUnitOnBarcodeOption AddingUnitsOnBarcode
        {
            // Read as Always until the user picks another option.
            get { return (AddUnitOnBarcodeOption)Preferences.Get("AddingUnitsOnBarcode", (int)AddUnitOnBarcodeOption.Always); }
            set { Preferences.Set("AddingUnitsOnBarcode", (int)value); }
        }
        /// <summary>
        /// Option in General section of Settings
        /// </summary>
        public static BarcodeAlertOption BarcodeAlert
        {
            get { return (BarcodeAlertOption)Preferences.Get("BarcodeAlert", (int)BarcodeAlertOption.Beep); }
            set { Preferences.Set("BarcodeAlert", (int)value); }
        }
        /// <summary>
        /// Option in General section of Settings
        /// </summary>
        public static bool UseCameraByDefault
        {
            get { return Preferences.Get("UseCameraByDefault", false); }
            set { Preferences.Set("UseCameraByDefault", value); }
        }

        /// <summary>
        /// Option in General section of Settings
        /// </summary>
        public static bool UseCameraByDefaultAsked
        {
            get { return Preferences.Get("UseCameraByDefaultAsked", false); }
            set { Preferences.Set("UseCameraByDefaultAsked", value); }
        }

        /// <summary>
        /// Option in General section of Settings
        /// </summary>
        public static bool ShowNumericKeyboard
        {
            get { return Preferences.Get("ShowNumericKeyboard", false); }
            set { Preferences.Set("ShowNumericKeyboard", value); }
        }

        /// <summary>
        /// Option in General section of Settings
        /// </summary>
        public static bool ShowPendingQuantity
        {
            get { return Preferences.Get("ShowPendingQuantity", false); }
            set { Preferences.Set("ShowPendingQuantity", value); }
        }

        /// <summary>
        /// Option in General section of Settings
        /// </summary>
        public static bool ManualSelection
        {
            // Unlike the other General flags, this one defaults to true.
            get { return Preferences.Get("ManualSelection", true); }
            set { Preferences.Set("ManualSelection", value); }
        }

        #endregion

        #region SETTINGS PAGE

        /// <summary>
        /// The getter returns the one cached instance and loads it from Preferences on first read;
        /// changes made to it are seen by every caller. The setter only swaps the cache and
        /// persists nothing until SaveConnectionSettings runs.
        /// </summary>
        public static ConnectionSettings ConnectionSettings
        {
            get
            {
                return GetActiveConnectionSettings();
            }
            set
            {
                _connectionSettings = value;
            }
        }
        /// <summary>
        /// Used in the demo to set the connection demo data
        /// </summary>
        public static bool DemoEnabled { get => ConnectionSettings.RemoteServerType == RemoteServerTypeId.DEMO; }
        private static NavVersionId NavVersion
        {
            // Raw stored value; callers see it only through LoadStoredConnectionSettings, which
            // may remap it.
            get { return (NavVersionId)Preferences.Get("NavVersion", (int)NavVersionId.BC); }
            set { Preferences.Set("NavVersion", (int)value); }
        }
        private static RemoteServerTypeId RemoteServerType
        {
            // Raw stored value; LoadStoredConnectionSettings maps NOPREF and BC to other server
            // types before anything else sees it.
            get { return (RemoteServerTypeId)Preferences.Get("RemoteServerType", (int)RemoteServerTypeId.Default); }
            set { Preferences.Set("RemoteServerType", (int)value); }
        }
        /// <summary>
        /// Returns the corresponding CultureInfo depending on the selected language.
        /// </summary>
        public static System.Globalization.CultureInfo ActiveCultureInfo
        {
            get
            {
                // Each read creates a new CultureInfo. The four named languages map to fixed
                // culture names; Default and any other value ask the platform ILocalize service
                // registered with DependencyService for the device culture.
                switch (Language)
                {
                    case LanguageId.English:
                        return new System.Globalization.CultureInfo("en-GB");
                    case LanguageId.Spanish:
                        return new System.Globalization.CultureInfo("es-ES");
                    case LanguageId.Catalan:
                        return new System.Globalization.CultureInfo("ca-ES");
                    case LanguageId.French:
                        return new System.Globalization.CultureInfo("fr-FR");
                    default:
                        return DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                }
            }
        }
        /// <summary>
        /// The location code to query
        /// </summary>
        public static string ActiveLocationCode
        {
            // Null until a location has been chosen and saved.
            get { return Preferences.Get("ActiveLocationCode", null); }
            set { Preferences.Set("ActiveLocationCode", value); }
        }
        /// <summary>
        /// After Check Server function is called, this property is updated with a corresponding value if successful.
        /// </summary>
        public static int RemoteServerCompatibilityVersion
        {
            // Reads 0 until UpdateAvailableFeatures stores a version.
            get { return Preferences.Get("RemoteServerCompatibilityVersion", 0); }
            set { Preferences.Set("RemoteServerCompatibilityVersion", value); }
        }
        /// <summary>
        /// The Business Central Online web services, ending in "/". A preference, so that a device can be
        /// pointed at another host; nothing in the app writes it.
        /// </summary>
        public static string CloudServerAddress
        {
            // Getter only; the default address is returned unless the "CloudServerAddress" key
            // already holds another value.
            get { return Preferences.Get("CloudServerAddress", "https://api.businesscentral.dynamics.com/"); }
        }
        private static string ServerAddress
        {
            // Null until a connection has been saved, as are ServerInstance, CompanyName and
            // Username.
            get { return Preferences.Get("ServerAddress", null); }
            set { Preferences.Set("ServerAddress", value); }
        }
        private static string ServerInstance
        {
            get { return Preferences.Get("ServerInstance", null); }
            set { Preferences.Set("ServerInstance", value); }
        }
        private static int ServerODataPort
        {
            // This default applies only while no port has been saved, as does the SOAP port
            // default below.
            get { return Preferences.Get("ServerODataPort", 7048); }
            set { Preferences.Set("ServerODataPort", value); }
        }
        private static int ServerSoapPort
        {
            get { return Preferences.Get("ServerSoapPort", 7047); }
            set { Preferences.Set("ServerSoapPort", value); }
        }
        private static bool ServerSsl
        {
            // SSL defaults to on and Traefik to off for a device that has never saved connection
            // settings.
            get { return Preferences.Get("ServerSsl", true); }
            set { Preferences.Set("ServerSsl", value); }
        }
        private static bool ODataV4
        {
            get { return Preferences.Get("ODataV4", true); }
            set { Preferences.Set("ODataV4", value); }
        }
        private static bool UseTraefik
        {
            get { return Preferences.Get("UseTraefik", false); }
            set { Preferences.Set("UseTraefik", value); }
        }
        private static string O365Domain
        {
            // Defaults to an empty string rather than null, so a fresh ConnectionSettings always
            // gets a non-null domain.
            get { return Preferences.Get("O365Domain", ""); }
            set { Preferences.Set("O365Domain", value); }
        }
        private static string CompanyName
        {
            get { return Preferences.Get("CompanyName", null); }
            set { Preferences.Set("CompanyName", value); }
        }
        private static string Username
        {
            get { return Preferences.Get("Username", null); }
            set { Preferences.Set("Username", value); }
        }
        /// <summary>
        /// Store the remote server password in the Secure Storage
        /// </summary>
        private static async Task SetPassword(string password)
        {
            // Any exception from SecureStorage, whatever its cause, sends the password to
            // Preferences under the same "Password" key.
            try
            {
                await SecureStorage.SetAsync("Password", password);
            }
            catch
            {
                Preferences.Set("Password", password);
            }
        }

        /// <summary>
        /// Get the Remote server password from the Secure Storage
        /// </summary>
        private static async Task<string> GetPassword()
        {
            try
            {
                // A null result from SecureStorage is returned as it is; Preferences is read only
                // when SecureStorage throws.
                return await SecureStorage.GetAsync("Password");
            }
            catch
            {
                return Preferences.Get("Password", null);
            }
        }

        /// <summary>
        /// Same SecureStorage-then-Preferences pattern as the connection password, under its own
        /// "SettingsPassword" key.
        /// </summary>
        public static async Task SetSettingsPassword(string password)
        {
            try
            {
                await SecureStorage.SetAsync("SettingsPassword", password);
            }
            catch
            {
                Preferences.Set("SettingsPassword", password);
            }
        }
        public static async Task<string> GetSettingsPassword()
        {
            try
            {
                return await SecureStorage.GetAsync("SettingsPassword");
            }
            catch
            {
                return Preferences.Get("SettingsPassword", null);
            }
        }
        /// <summary>
        /// Get or set the option from Settings page
        /// </summary>
        public static bool Enabled128
        {
            // Defaults to on, as does IgnoreLeadingZeros below.
            get { return Preferences.Get("Enabled128", true); }
            set { Preferences.Set("Enabled128", value); }
        }
        /// <summary>
        /// Get or set the option from Settings page
        /// </summary>
        public static bool IgnoreLeadingZeros
        {
            get { return Preferences.Get("IgnoreLeadingZeros", true); }
            set { Preferences.Set("IgnoreLeadingZeros", value); }
        }
        /// <summary>
        /// Filter by user observations and responsible employee. This is in Settings 
        /// </summary>
        public static bool FilteredByUser
        {
            get { return Preferences.Get("FilteredByUser", false); }
            set { Preferences.Set("FilteredByUser", value); }
        }
        private static int Timeout
        {
            // Defaults to 10000 until a connection with another value is saved; it reaches the
            // rest of the app only through ConnectionSettings.Timeout.
            get { return Preferences.Get("Timeout", 10000); }
            set { Preferences.Set("Timeout", value); }
        }
        #endregion

        #region SAVED DATA

        public static int SelectedSortingReceipts
        {
            // Each document list keeps its chosen sort index under its own key; all of them start
            // at index 0.
            get { return Preferences.Get("SelectedSortingReceipts", 0); }
            set { Preferences.Set("SelectedSortingReceipts", value); }
        }
        public static int SelectedSortingShipments
        {
            get { return Preferences.Get("SelectedSortingShipments", 0); }
            set { Preferences.Set("SelectedSortingShipments", value); }
        }
        public static int SelectedSortingPutAway
        {
            get { return Preferences.Get("SelectedSortingPutAway", 0); }
            set { Preferences.Set("SelectedSortingPutAway", value); }
        }
        public static int SelectedSortingPicking
        {
            get { return Preferences.Get("SelectedSortingPicking", 0); }
            set { Preferences.Set("SelectedSortingPicking", value); }
        }
        public static int SelectedSortingMovements
        {
            get { return Preferences.Get("SelectedSortingMovements", 0); }
            set { Preferences.Set("SelectedSortingMovements", value); }
        }
        public static int SelectedSortingTasks
        {
            get { return Preferences.Get("SelectedSortingTasks", 0); }
            set { Preferences.Set("SelectedSortingTasks", value); }
        }
        public static int SelectedSortingSalesOrders
        {
            get { return Preferences.Get("SelectedSortingSalesOrders", 0); }
            set { Preferences.Set("SelectedSortingSalesOrders", value); }
        }
        public static int SelectedSortingSalesReturns
        {
            get { return Preferences.Get("SelectedSortingSalesReturns", 0); }
            set { Preferences.Set("SelectedSortingSalesReturns", value); }
        }
        public static int SelectedSortingPurchaseOrders
        {
            get { return Preferences.Get("SelectedSortingPurchaseOrders", 0); }
            set { Preferences.Set("SelectedSortingPurchaseOrders", value); }
        }
        public static int SelectedSortingPurchaseReturns
        {
            get { return Preferences.Get("SelectedSortingPurchaseReturns", 0); }
            set { Preferences.Set("SelectedSortingPurchaseReturns", value); }
        }
        public static int SelectedSortingInboundTransfers
        {
            get { return Preferences.Get("SelectedSortingInboundTransfers", 0); }
            set { Preferences.Set("SelectedSortingInboundTransfers", value); }
        }
        public static int SelectedSortingOutboundTransfers
        {
            get { return Preferences.Get("SelectedSortingOutboundTransfers", 0); }
            set { Preferences.Set("SelectedSortingOutboundTransfers", value); }
        }
        public static string LastConnectionChecksum
        {
            // Null until a checksum has been stored.
            get { return Preferences.Get("LastConnectionChecksum", null); }
            set { Preferences.Set("LastConnectionChecksum", value); }
        }
        /// <summary>
        /// If this is enabled, the tracking number info will be shown in the dialog, after scanning a barcode
        /// </summary>
        public static bool ShowTrackingInBarcodeDialog
        {
            // Off until the user turns it on.
            get { return Preferences.Get("ShowTrackingInBarcodeDialog", false); }
            set { Preferences.Set("ShowTrackingInBarcodeDialog", value); }
        }
        #endregion

        #region AVAILABLE FEATURES

        public static bool PrintingEnabled
        {
            // All feature flags in this region read false until UpdateAvailableFeatures has
            // written them.
            get { return Preferences.Get("PrintingEnabled", false); }
            set { Preferences.Set("PrintingEnabled", value); }
        }
        public static bool QuestionnairesEnabled
        {
            get { return Preferences.Get("QuestionnairesEnabled", false); }
            set { Preferences.Set("QuestionnairesEnabled", value); }
        }
        public static bool LicensePlatesEnabled
        {
            get { return Preferences.Get("LicensePlatesEnabled", false); }
            set { Preferences.Set("LicensePlatesEnabled", value); }
        }
        public static bool V5FeaturesEnabled
        {
            get { return Preferences.Get("V5FeaturesEnabled", false); }
            set { Preferences.Set("V5FeaturesEnabled", value); }
        }
        /// <summary>
        /// If true, it will let users choose which item references should be retrieved based on data on the server.
        /// </summary>
        public static bool BCItemReferences
        {
            get { return Preferences.Get("BCItemReferences", false); }
            set { Preferences.Set("BCItemReferences", value); }
        }
        public static bool ActivitiesSupportBaseUnitOfMeasure
        {
            get { return Preferences.Get("ActivitiesSupportBaseUnitOfMeasure", false); }
            set { Preferences.Set("ActivitiesSupportBaseUnitOfMeasure", value); }
        }
        public static bool TrackingSetupAvailable
        {
            get { return Preferences.Get("TrackingSetupAvailable", false); }
            set { Preferences.Set("TrackingSetupAvailable", value); }
        }
        #endregion

        /// <summary>
        /// For each flag, the value reported in features is used whenever features?.X yields a
        /// value; when it yields null, which includes features itself being null, a compatibility
        /// version threshold decides instead. Example with features null and compatVersion 60000:
        /// questionnaires false (below 60200), base unit of measure true, V5 true, printing true,
        /// license plates and item references false, tracking setup false (below 70000).
        /// </summary>
        public static void UpdateAvailableFeatures(AvailableFeatures features, int compatVersion)
        {
            // Stored first so the version matches the flags derived from it below.
            RemoteServerCompatibilityVersion = compatVersion;

            QuestionnairesEnabled = features?.Questionnaires ?? (compatVersion >= 60200);
            ActivitiesSupportBaseUnitOfMeasure = features?.ActivitiesSupportBaseUnitOfMeasure ?? (compatVersion >= 50100);
            // Depends on the version only; features is not consulted.
            V5FeaturesEnabled = compatVersion >= 50000;
            PrintingEnabled = features?.Printing ?? (compatVersion >= 60000);
            LicensePlatesEnabled = features?.LicensePlates ?? false;
            // [Warehouse] Tracking info features (Use tracking references and show tracking numbers as a new row on data binding items)
            BCItemReferences = features?.ItemReferences ?? false;
            // The version check is ORed with the report, so from 70000 upward tracking setup is on
            // even if features reports it as off.
            TrackingSetupAvailable = (compatVersion >= 70000) || (features?.TrackingSetupAvailable ?? false);
        }

        /// <summary>
        /// If the ConnectionSettings are not stored in this class, load the default stored ones.
        /// </summary>
        private static ConnectionSettings GetActiveConnectionSettings()
        {
            // Lazy load: Preferences are read only on first access or after
            // ResetActiveConnectionSettings; later reads reuse the cached object.
            if (_connectionSettings == null)
                _connectionSettings = LoadStoredConnectionSettings();
            return _connectionSettings;
        }

        private static ConnectionSettings LoadStoredConnectionSettings()
        {
            // Built from the private per-field properties, each falling back to its own default;
            // the password is fetched separately at the end.
            var stored = new ConnectionSettings
            {
                NavVersion = NavVersion,
                ServerODataPort = ServerODataPort,
                ODataV4 = ODataV4,
                RemoteServerType = RemoteServerType,
                ServerAddress = ServerAddress,
                ServerInstance = ServerInstance,
                ServerSoapPort = ServerSoapPort,
                Timeout = Timeout,
                Username = Username,
                ServerSsl = ServerSsl,
                UseTraefik = UseTraefik,
                O365Domain = O365Domain,
                CompanyName = CompanyName
            };
            // Older stored combinations are rewritten in memory only: BC with BCSaaS or BCSandbox
            // becomes Online with version BC, while NOPREF or any other BC becomes OnPremise. The
            // rewritten values reach Preferences only when SaveConnectionSettings is next called.
            if (stored.RemoteServerType == RemoteServerTypeId.BC && (stored.NavVersion == NavVersionId.BCSaaS || stored.NavVersion == NavVersionId.BCSandbox))
            {
                // Backwards compatible values
                stored.RemoteServerType = RemoteServerTypeId.Online;
                stored.NavVersion = NavVersionId.BC;
            }
            else if (stored.RemoteServerType == RemoteServerTypeId.NOPREF || stored.RemoteServerType == RemoteServerTypeId.BC)
            {
                stored.RemoteServerType = RemoteServerTypeId.OnPremise;
            }
            // Task.Run moves the async SecureStorage read onto the thread pool, and .Result blocks
            // the caller until it finishes, so this loader and the ConnectionSettings getter can
            // stay synchronous.
            stored.Password = Task.Run(() => GetPassword()).Result;
            return stored;
        }

        /// <summary>
        /// Reloading throws away any unsaved edits in the cached object. DemoEnabled then reads the
        /// new object's server type, so demo values are applied again, the same step the App
        /// constructor takes at startup.
        /// </summary>
        public static void ResetActiveConnectionSettings()
        {
            _connectionSettings = LoadStoredConnectionSettings();
            if (DemoEnabled)
                _connectionSettings.SetDemoValues();
        }

        /// <summary>
        /// Called manually.
        /// </summary>
        public async static Task SaveConnectionSettings()
        {
            // When the settings were never loaded or assigned there is nothing to save, and no key
            // is written.
            if (_connectionSettings == null)
                return;

            // Each field goes back to its own key, including the server type as remapped while
            // loading, so the legacy combinations are gone from storage once a save has happened.
            NavVersion = ConnectionSettings.NavVersion;
            ServerODataPort = ConnectionSettings.ServerODataPort;
            ODataV4 = ConnectionSettings.ODataV4;
            RemoteServerType = ConnectionSettings.RemoteServerType;
            ServerAddress = ConnectionSettings.ServerAddress;
            ServerInstance = ConnectionSettings.ServerInstance;
            ServerSoapPort = ConnectionSettings.ServerSoapPort;
            Timeout = ConnectionSettings.Timeout;
            Username = ConnectionSettings.Username;
            ServerSsl = ConnectionSettings.ServerSsl;
            UseTraefik = ConnectionSettings.UseTraefik;
            O365Domain = ConnectionSettings.O365Domain;
            CompanyName = ConnectionSettings.CompanyName;
            // Saved last and awaited, so the task completes only after the password write or its
            // Preferences fallback has finished.
            await SetPassword(ConnectionSettings.Password); // Stores Password in SecureStorage
        }

        // Stored in this class because the settings page may load them
        private static ConnectionSettings _connectionSettings;
    }
}
