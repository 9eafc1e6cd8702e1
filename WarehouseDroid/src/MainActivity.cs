/*
 * Hosts the Xamarin.Forms app on Android and connects it to the device's hardware barcode
 * scanners. OnCreate sets up the Forms and plugin libraries, loads the App, and then picks scanner
 * drivers by matching the device's manufacturer and brand. Only scanners that report themselves
 * active go into the shared App.BarcodeScanners list. The activity's lifecycle stops those
 * scanners on pause and starts them on resume. Key-up events are also sent to the keyboard
 * scanner.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Honeywell.AIDC.CrossPlatform;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Rg.Plugins.Popup;
using System;
using System.Collections.Generic;
using System.Linq;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Droid.Controls.BarcodeScanner;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms.Android;
using CrossCurrentActivity = Plugin.CurrentActivity.CrossCurrentActivity;
using FormsMaterial = Xamarin.Forms.FormsMaterial;

namespace Warehouse.Droid
{
    [Activity(Label = "Warehouse", Icon = "@mipmap/ic_launcher", RoundIcon="@mipmap/ic_round_launcher",
        Theme = "@style/MyTheme",
        ConfigurationChanges =  ConfigChanges.UiMode | ConfigChanges.Orientation | ConfigChanges.ScreenSize )]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Set in SetupBarcodeScanners and fed by OnKeyUp; it is kept here even when it is not
        /// active, so every key-up still reaches it.
        /// </summary>
        KeyboardScanner _keyboardScanner;

        protected override void OnCreate(Bundle bundle)
        {
            // Both layouts are set before base.OnCreate because FormsAppCompatActivity reads them
            // while it creates its views.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            
            Xamarin.Forms.Forms.Init(this, bundle);
            FormsMaterial.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            Rg.Plugins.Popup.Popup.Init(this);
            Acr.UserDialogs.UserDialogs.Init(this);

            // Scanner setup runs after LoadApplication, so the App is already loaded when drivers
            // are added to App.BarcodeScanners.
            LoadApplication(new App());
            SetupBarcodeScanners();

            //Workaround for transparency when using dialogs!
            ColorDrawable colorDrawable = Xamarin.Essentials.AppInfo.RequestedTheme == AppTheme.Dark ? new ColorDrawable(Android.Graphics.Color.Black) : new ColorDrawable(Android.Graphics.Color.White);
            this.Window.SetBackgroundDrawable(colorDrawable);

            CrossCurrentActivity.Current.Init(this, bundle);
         
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        void SetupBarcodeScanners()
        {
            //Scanner need to be installed!
            List<IBarcodeScanner> scanners = new List<IBarcodeScanner>();

            if (IsDeviceFrom("CipherLab", false))
            {
                scanners.Add(new CipherScanner());
            }

            if (IsDeviceFrom("Honeywell", false) || IsDeviceFrom("Intermec", false))
            {
                scanners.Add(new HoneywellScanner());
            }

            if (IsDeviceFrom("alps", true))
            {
                scanners.Add(new Speedata());
            }

            if (IsDeviceFrom("Newland", true))
            {
                scanners.Add(new Newland());
            }

            // DebbuggingAndroidVM returns false, so only the "Zebra" name check decides this
            // branch.
            if (IsDeviceFrom("Zebra", false) || DebbuggingAndroidVM())
            {
                scanners.Add(new ZebraScanner());
            }
            
            _keyboardScanner = new KeyboardScanner();
            scanners.Add(_keyboardScanner);

            foreach (var scanner in scanners)
            {
                // Drivers that report inactive are dropped, so the lifecycle and key methods never
                // start or stop them.
                if (scanner.Active)
                {
                    App.BarcodeScanners.Add(scanner);
                }
            }
       }

        /// <summary>
        /// Scanners are released while the activity is in the background. OnResume also runs after
        /// OnCreate, so this is where they start for the first time.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            foreach (var scanner in App.BarcodeScanners)
            {
                scanner.Stop();
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            foreach (var scanner in App.BarcodeScanners)
            {
                scanner.Start();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes the sign-in activity's result to ADAL so an interactive login started from
            // this activity can finish.
            AuthenticationAgentContinuationHelper.SetAuthenticationAgentContinuationEventArgs(requestCode, resultCode, data);
        }

        /// <summary>
        /// Checks Build.Manufacturer and Build.Brand, ignoring case. With exactMatch, "alps"
        /// matches "ALPS" but not "alpsmobile". Without it, "Honeywell" also matches any value that
        /// contains it.
        /// </summary>
        bool IsDeviceFrom(string manufacturer, bool exactMatch = false)
        {
            if(exactMatch)
            {
                return Build.Manufacturer.Equals(manufacturer, StringComparison.InvariantCultureIgnoreCase) || Build.Brand.Equals(manufacturer, StringComparison.InvariantCultureIgnoreCase);
            }
            return Build.Manufacturer.Contains(manufacturer, StringComparison.InvariantCultureIgnoreCase) || Build.Brand.Contains(manufacturer, StringComparison.InvariantCultureIgnoreCase);
        }

        private bool DebbuggingAndroidVM()
        {
            return false;
        }

        public override void OnBackPressed()
        {
            // Open popups get the back press first; base.OnBackPressed is passed as the fallback
            // for when no popup handles it.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            return base.DispatchKeyEvent(e);
        }
        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // The keyboard scanner sees each key-up before the default handling, which still runs
            // afterwards.
            _keyboardScanner.KeyPressed(e);
            return base.OnKeyUp(keyCode, e);
        }


    }
}
