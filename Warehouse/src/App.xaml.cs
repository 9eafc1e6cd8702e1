/*
 * Bootstraps the application and holds app-wide static state. The constructor creates the barcode
 * scanner list, applies the chosen culture, loads the XAML resources and applies demo connection
 * values when the stored server type is the demo one. OnStart then sets the layout class from the
 * screen size, builds the resource dictionary for that size and the light or dark theme, creates
 * the ServicesHelper and shows the login page in a FreshMvvm navigation container. OnResume
 * recomputes layout and theme. RealmConfig hands out Realm configurations carrying the schema
 * version and migration callback.
 */
using Realms;
using System.Collections.Generic;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Resources;
using Warehouse.Services.Nav;
using Warehouse.Styles;
using Warehouse.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Warehouse
{
    public partial class App : Application
    {
        /// <summary>
        /// Static and shared by the whole app; the constructor replaces it with a new empty list
        /// each time an App is built, so scanners registered before that are dropped.
        /// </summary>
        public static List<IBarcodeScanner> BarcodeScanners { get; set; }
        public static ServicesHelper ServicesHelper { get; set; }
        public static Microsoft.IdentityModel.Clients.ActiveDirectory.PlatformParameters PlatformParameters { get; set; }
        public static OptionLabels OptionLabels { get; set; }
        public static AppLayout CurrentAppLayout { get; set; }

        public App()
        {
            BarcodeScanners = new List<IBarcodeScanner>();
            // Assigned before InitializeComponent, so localized strings resolved from here on use
            // the culture picked in settings, or the platform culture when none is chosen.
            WarehouseStrings.Culture = AppSettings.ActiveCultureInfo;
            InitializeComponent();

            // Reading DemoEnabled goes through AppSettings.ConnectionSettings, which loads the
            // stored connection settings into AppSettings' cache on first access; SetDemoValues
            // then changes that same cached instance.
            if (AppSettings.DemoEnabled)
            {
                AppSettings.ConnectionSettings.SetDemoValues();
            }

            Sharpnado.Tabs.Initializer.Initialize(false, false);
            Sharpnado.Shades.Initializer.Initialize(false, false);
        }

        protected override void OnStart()
        {
            // Update the settings before any page is born.
            UpdateCurrentAppLayout();
            // Must run before SetLoginAsMainPage: SetTheme replaces Application.Current.Resources,
            // and the login bar colour is looked up there.
            SetTheme();

            ServicesHelper = new ServicesHelper();

            SetLoginAsMainPage();
        }

        protected override void OnResume()
        {
            UpdateCurrentAppLayout();
            SetTheme();
            base.OnResume();
        }

        public void SetLoginAsMainPage()
        {
            var loginPage = FreshMvvm.FreshPageModelResolver.ResolvePageModel<LoginViewModel>();
            // If "PrimaryColor" is not in the current resources, the fixed hex colour is used
            // instead.
            var accentColor = Application.Current.Resources.TryGetValue("PrimaryColor", out object primaryColorResource) ? (Color)primaryColorResource : Color.FromHex("#2196F3");
            MainPage = new FreshMvvm.FreshNavigationContainer(loginPage) { BarBackgroundColor = accentColor, BarTextColor = Color.White };
        }

        public static RealmConfiguration RealmConfig
        {
            get
            {
                // Each read builds a new configuration object. The migration callback runs only
                // when Realm opens a file stored with an older schema version, so SchemaVersion
                // must be raised together with any change to the stored models.
                return new RealmConfiguration()
                {
                    SchemaVersion = 205,
                    MigrationCallback = (migration, oldSchemaVersion) => new RealmMigrationHelper().RunMigration(migration, oldSchemaVersion)
                };
            }
        }

        private void SetTheme()
        {
            var merged = IsASmallDevice() ? new SmallSizeLayout() : new DefaultSizeLayout() as ResourceDictionary;
            var theme = (AppInfo.RequestedTheme != AppTheme.Dark) ? new LightTheme() : new DarkTheme() as ResourceDictionary;
            merged.MergedDictionaries.Add(theme);
            merged.MergedDictionaries.Add(new DefaultTheme());
            Application.Current.Resources = merged;
        }

        private void UpdateCurrentAppLayout()
        {
            // Small is tested first, so a device that is both a tablet and small gets the Small
            // layout.
            if (IsASmallDevice())
                CurrentAppLayout = AppLayout.Small;
            else if (IsATabletDevice())
                CurrentAppLayout = AppLayout.Tablet;
            else
                CurrentAppLayout = AppLayout.Default;
        }

        private bool IsASmallDevice()
        {
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Pixels divided by density give device-independent units: a 720×1280 screen at
            // density 2 gives 360×640, which passes both limits and counts as small.
            var width = mainDisplayInfo.Width / mainDisplayInfo.Density;
            var height = mainDisplayInfo.Height / mainDisplayInfo.Density;
            return width <= 360 && height <= 640;
        }

        private bool IsATabletDevice()
        {
            if (DeviceInfo.Idiom != DeviceIdiom.Tablet)
                return false;

            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Only the current width counts: 1536 pixels at density 2 gives 768, which is just
            // enough for the Tablet layout.
            return mainDisplayInfo.Width / mainDisplayInfo.Density >= 768;
        }
    }
}
