/*
 * Drives the app through a Session's text commands to check three things: that the settings page
 * stores its options behind a password, that the chosen language survives a restart, and that the
 * theme and size layout follow device values at start and resume. The first two tests build their
 * expected screen text from the Spanish resource strings, so they hold whatever the translations
 * say. The third test sets process-wide environment variables and clears them afterwards. It can
 * do so only because the assembly runs tests one at a time.
 */
using System;
using System.Globalization;
using Warehouse.Resources;
using Warehouse.Styles;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>The settings behind their password, the language, the options and the credits.</summary>
    public class SettingsTests
    {
        [Fact]
        public void SettingsArePasswordProtectedAndSurviveARestartInTheChosenLanguage()
        {
            using var s = new Session();
            s.Start();
            s.Do("tap Settings");
            s.Do("tap Use camera by default");
            s.Do("tap Show pending quantity");
            s.Do("type \"Add unit on scan\" Never");
            s.Do("type Timeout 20000");
            s.Do("type Password 1234");
            // The credits screen lists FreshMvvm among the libraries it names.
            Assert.Contains("FreshMvvm", s.Do("tap Credits"));
            s.Do("back");
            // The two Back steps leave the settings. Since a password was just set, the next tap
            // on Settings shows the locked message instead of the page.
            s.Do("back");

            Assert.Contains(WarehouseStrings.SettingsLockedMsg, s.Do("tap Settings"));
            s.Do("type Password 4321");
            // A password other than the stored 1234 is refused with the incorrect-password
            // message.
            Assert.Contains(WarehouseStrings.IncorrectSettingsPassword, s.Do("tap OK"));
            s.Do("type Password 1234");
            s.Do("tap OK");
            var spanish = CultureInfo.GetCultureInfo("es-ES");
            string Es(string key) => WarehouseStrings.ResourceManager.GetString(key, spanish);
            // Choosing Español returns to the login page, whose "== title ==" heading is already
            // the Spanish Login string.
            Assert.Contains($"== {Es("Login")} ==", s.Do("type Language Español"));
            s.Do("quit");

            // After quit, a new Start opens straight into the Spanish login page, so the language
            // was stored.
            Assert.Contains($"== {Es("Login")} ==", s.Start());
            s.Do($"tap {Es("Setup")}");
            s.Do("type Password 1234");
            var settings = s.Do($"tap {Es("OK")}");
            // A switched-on option is rendered as its label followed by "<label: on>". Both camera
            // and pending quantity were turned on before the restart.
            Assert.Contains($"{Es("UseCameraByDefault")} <{Es("UseCameraByDefault")}: on>", settings);
            Assert.Contains($"{Es("ShowPendingQuantity")} <{Es("ShowPendingQuantity")}: on>", settings);
            // The option typed by its English label appears under the BarcodeBeepReading key, with
            // the stored Never value shown in Spanish.
            Assert.Contains($"<{Es("BarcodeBeepReading")}: \"{Es("Never")}\"", settings);
            // The Timeout label is expected untranslated, holding the 20000 typed earlier.
            Assert.Contains("<Timeout: \"20000\">", settings);
        }

        [Fact]
        public void TheSyncPageFollowsALanguageChangeAfterSignIn()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap GoToSettingsCommand");
            s.Do("type Language Español");
            s.Do("tap AcceptLoginButton");
            var barcodes = WarehouseStrings.ResourceManager.GetString("Barcodes", CultureInfo.GetCultureInfo("es-ES"));
            // Rows on the sync page read "label |", so the Spanish Barcodes label shows the page
            // was built after the language change.
            Assert.Contains(barcodes + " |", s.Do("tap GoToSyncPanelCommand"));
        }

        [Fact]
        public void ThemeAndLayoutFollowTheDeviceAtStartAndResume()
        {
            // Stands in for the device by setting its theme, display size and density variables.
            // Passing null removes each variable.
            static void Device(string theme, string display, string density)
            {
                Environment.SetEnvironmentVariable("WAREHOUSE_DEVICE_THEME", theme);
                Environment.SetEnvironmentVariable("WAREHOUSE_DEVICE_DISPLAY", display);
                Environment.SetEnvironmentVariable("WAREHOUSE_DEVICE_DENSITY", density);
            }
            // The platform must be initialised before an App can be created.
            Phone.Start();
            try
            {
                var app = new App();
                Device("Dark", "720x1280", "2");
                app.SendStart();
                Assert.IsType<SmallSizeLayout>(app.Resources);
                Assert.Contains(app.Resources.MergedDictionaries, d => d is DarkTheme);
                Assert.Equal(AppLayout.Small, App.CurrentAppLayout);

                Device("Light", "1080x1920", "2.625");
                // Resume reads the device values again, so the new light, larger display switches
                // both the theme dictionary and the layout.
                app.SendResume();
                Assert.IsType<DefaultSizeLayout>(app.Resources);
                Assert.Contains(app.Resources.MergedDictionaries, d => d is LightTheme);
                Assert.Equal(AppLayout.Default, App.CurrentAppLayout);
            }
            finally
            {
                // Runs even when an assertion fails, so that no later test starts with these
                // device values.
                Device(null, null, null);
            }
        }
    }
}
