// Stand-in for the phone and its screen: starts the app as Android does (MainActivity and its lifecycle), then taps,
// types, scans and presses Back on what the screen shows, each time waiting until the app is idle.
using System;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Views;
using Honeywell.AIDC.CrossPlatform;
using Rg.Plugins.Popup.Services;
using Warehouse.Droid;
using Warehouse.Droid.Controls.BarcodeScanner;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

namespace WarehouseDevice
{
    /// <summary>
    /// The phone with the app on it. Every action returns the screen as text once the app has settled: the UI thread
    /// is idle, nothing is loading or refreshing, and the drawn text has not changed for <see cref="Quiet"/>.
    /// Actions that find nothing to act on throw InvalidOperationException.
    /// </summary>
    public sealed class Phone
    {
        /// <summary>The longest an action waits for the app to settle.</summary>
        public TimeSpan Timeout { get; } = TimeSpan.FromSeconds(20);

        /// <summary>How long the screen must stay the same to count as settled.</summary>
        public TimeSpan Quiet { get; } = TimeSpan.FromMilliseconds(300);

        public MainActivity Activity { get; private set; }

        /// <summary>The app is in the background (Pause), its scanners stopped.</summary>
        public bool IsPaused { get; private set; }

        /// <summary>The app has ended (Back on its first page, or Stop).</summary>
        public bool IsClosed { get; private set; }

        /// <summary>
        /// Creates MainActivity and runs OnCreate, OnStart and OnResume, as Android starts the app. The device's maker
        /// (Build.Manufacturer and Build.Brand, by which the app picks its scanners) comes from the environment.
        /// </summary>
        public string Start()
        {
            Build.Manufacturer = Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_MANUFACTURER");
            Build.Brand = Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_BRAND");
            PhoneScreen.RunOnUiThread(() => Activity = new MainActivity());
            Activity.PerformCreate(null);
            Activity.PerformStart();
            Activity.PerformResume();
            return Show();
        }

        /// <summary>The screen once the app has settled.</summary>
        public string Show()
        {
            var end = DateTime.UtcNow + Timeout;
            string last = null;
            var since = DateTime.UtcNow;
            while (true)
            {
                PhoneScreen.WaitForIdle(end - DateTime.UtcNow);
                var screen = Draw();
                var now = DateTime.UtcNow;
                if (screen.Text != last)
                {
                    (last, since) = (screen.Text, now);
                }
                if (!screen.Busy && now - since >= Quiet || now > end)
                {
                    return (IsClosed ? "(the app is closed)\n" : IsPaused ? "(the app is in the background)\n" : "") + last;
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>Taps a thing by its text, name or row number ("3"; "3 text" is a thing in row 3); with a dialog open, its button.</summary>
        public string Tap(string target)
        {
            Act(screen =>
            {
                var spots = screen.Find(target).ToList();
                var spot = spots.FirstOrDefault(s => s.Tap != null && s.Disabled == null) ?? spots.FirstOrDefault(s => s.Tap != null);
                if (spot == null)
                {
                    throw new InvalidOperationException(spots.Count == 0 ? $"Nothing on the screen is called \"{target}\"." : $"\"{target}\" cannot be tapped.");
                }
                if (spot.Disabled != null)
                {
                    throw new InvalidOperationException(spot.Disabled + ".");
                }
                spot.Tap();
            });
            return Show();
        }

        /// <summary>Types into a field (found by name, bound property or placeholder) and presses Done; a picker chooses the item with that text or number.</summary>
        public string Type(string name, string text)
        {
            Act(screen =>
            {
                var spot = screen.Find(name).FirstOrDefault(s => s.Type != null) ?? throw new InvalidOperationException($"No field on the screen is called \"{name}\".");
                if (spot.Disabled != null)
                {
                    throw new InvalidOperationException(spot.Disabled + ".");
                }
                spot.Type(text);
            });
            return Show();
        }

        /// <summary>
        /// Scans a barcode: the camera sees it when the camera page is on top; else the phone's scan engine reads it:
        /// on a scanner maker's device (by Manufacturer or Brand, as MainActivity picks its scanners) through that maker's
        /// scan service or SDK (see VendorScan), elsewhere as a keyboard wedge that types it and Enter (key events through
        /// MainActivity.OnKeyUp; also while paused, when the stopped scanners ignore them). While a dialog is open its
        /// window takes the keys.
        /// </summary>
        public string Scan(string code)
        {
            var keys = false;
            Act(screen =>
            {
                if (screen.Dialog == null && screen.Page is ZXingScannerPage camera)
                {
                    camera.ScanText(code);
                }
                keys = screen.Dialog == null && !(screen.Page is ZXingScannerPage);
            });
            if (keys && !VendorScan(code))
            {
                foreach (var key in KeyEvent.ForText(code))
                {
                    Activity.PerformKeyEvent(key);
                }
            }
            return Show();
        }

        /// <summary>
        /// The scan engine of a scanner maker's device, set up for the app as its scanner class says: Zebra, Newland,
        /// CipherLab and Speedata ("alps") scan services broadcast the code; on a Honeywell (or Intermec) the reader the
        /// app has open gets it. False when the code goes to the keyboard wedge instead (another maker, or no open reader).
        /// </summary>
        bool VendorScan(string code)
        {
            var intent = Maker("Zebra", false) ? new Intent(ZebraScanner.ScanAction).PutExtra("com.symbol.datawedge.data_string", code)
                : Maker("Newland", true) ? new Intent("nlscan.action.SCANNER_RESULT").PutExtra("SCAN_BARCODE1", code).PutExtra("SCAN_STATE", "ok")
                : Maker("CipherLab", false) ? new Intent("com.cipherlab.barcode.GeneralString.Intent_PASS_TO_APP").PutExtra("BcReaderData", code)
                : Maker("alps", true) ? new Intent("com.scanner.broadcast").PutExtra("data", code)
                : null;
            if (intent != null)
            {
                Android.App.Application.Context.SendBroadcast(intent);
                return true;
            }
            return (Maker("Honeywell", false) || Maker("Intermec", false)) && BarcodeReader.Decode(code, "");
        }

        bool Maker(string name, bool exact) =>
            new[] { Build.Manufacturer, Build.Brand }.Any(m => exact ? m.Equals(name, StringComparison.OrdinalIgnoreCase) : m.Contains(name, StringComparison.OrdinalIgnoreCase));

        /// <summary>The Back key: cancels an open dialog, else goes to MainActivity.OnBackPressed; Back on the first page ends the app.</summary>
        public string Back()
        {
            var cancelled = false;
            Act(screen =>
            {
                screen.Dialog?.Cancel();
                cancelled = screen.Dialog != null;
            });
            if (!cancelled)
            {
                Activity.PerformBackPressed();
                if (Activity.IsFinishing)
                {
                    Close();
                }
            }
            return Show();
        }

        /// <summary>Answers the open alert, confirm or prompt: yes is its accept button, no its cancel button.</summary>
        public string Answer(bool yes)
        {
            Act(screen =>
            {
                var dialog = screen.Dialog ?? throw new InvalidOperationException("No dialog is open.");
                if (dialog.Kind == PhoneDialogKind.ActionSheet)
                {
                    if (yes)
                    {
                        throw new InvalidOperationException("Tap one of the choices.");
                    }
                    dialog.Cancel();
                }
                else
                {
                    dialog.Answer(yes ? dialog.Buttons[0] : dialog.Buttons.Last());
                }
            });
            return Show();
        }

        /// <summary>Pulls the first list on the screen down to refresh it.</summary>
        public string Refresh()
        {
            Act(screen => (screen.Pull ?? throw new InvalidOperationException("Nothing on the screen refreshes."))());
            return Show();
        }

        /// <summary>The app goes to the background (OnPause, OnStop): its scanners stop.</summary>
        public string Pause()
        {
            Activity.PerformPause();
            Activity.PerformStop();
            IsPaused = true;
            return Show();
        }

        /// <summary>The app comes back (OnRestart, OnStart, OnResume): its scanners start again.</summary>
        public string Resume()
        {
            Activity.PerformRestart();
            Activity.PerformStart();
            Activity.PerformResume();
            IsPaused = false;
            return Show();
        }

        /// <summary>Ends the app: pauses and stops the activity and closes what it left open (popups, dialogs).</summary>
        public void Stop()
        {
            if (Activity != null && !IsClosed)
            {
                Activity.Finish();
                Close();
            }
        }

        void Close()
        {
            if (!IsPaused)
            {
                Activity.PerformPause();
                Activity.PerformStop();
            }
            IsClosed = true;
            PhoneScreen.RunOnUiThread(() =>
            {
                foreach (var dialog in PhoneScreen.Dialogs)
                {
                    dialog.Cancel();
                }
                PopupNavigation.Instance.PopAllAsync(false);
            });
        }

        Screen Draw()
        {
            Screen screen = null;
            PhoneScreen.RunOnUiThread(() => screen = Screen.Draw());
            return screen;
        }

        // Acts on the screen as drawn, in the same turn of the UI thread.
        void Act(Action<Screen> action)
        {
            if (Activity == null || IsClosed)
            {
                throw new InvalidOperationException(Activity == null ? "The app has not been started." : "The app is closed.");
            }
            PhoneScreen.WaitForIdle(Timeout);
            PhoneScreen.RunOnUiThread(() => action(Screen.Draw()));
        }
    }
}
