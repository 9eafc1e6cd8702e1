/*
 * Shows colored toasts at the bottom of the screen for errors and warnings, with a beep, a
 * vibration or both as set in AppSettings.BarcodeAlert, and shows modal alerts through
 * UserDialogs. ShowLoading and HideLoading share static state: a stack of loading messages and a
 * visibility flag. Nested callers can each show and hide their own message. Each ShowLoading is
 * meant to be matched by one HideLoading, and an inner hide brings back the outer message instead
 * of removing the overlay.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Warehouse.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace Warehouse.Helpers
{
    public class AlertHelper
    {
        /// <summary>
        /// Messages of nested loading calls, newest on top; the top one is the message on screen.
        /// </summary>
        static readonly ConcurrentStack<string> _loadingMessages = new ConcurrentStack<string>();
        /// <summary>
        /// Set by ShowLoading and reset only when HideLoading clears everything; lets HideLoading
        /// still remove an overlay when there is nothing left to pop.
        /// </summary>
        static bool _loadingVisible;

        public static void ShowError(string message)
        {
            // Errors whose text starts with this prefix are dropped with no toast and no sound.
            if (message != null && message.StartsWith("The Realm is already"))
                return;
            // A null message falls back to a fixed text; the toast is a red bar shown for three
            // seconds.
            var toastConfig = new ToastConfig(message ?? "Error sin especificar")
            {
                Duration = TimeSpan.FromSeconds(3),
                BackgroundColor = Color.FromArgb(210, 198, 40, 40),
                MessageTextColor = Color.White,
                Position = ToastPosition.Bottom
            };
            BeepOrVibrateError();
            UserDialogs.Instance.Toast(toastConfig);
        }

        public static void ShowWarning(string message, bool silent = false)
        {
            var toastConfig = new ToastConfig(message ?? "Aviso sin especificar")
            {
                Duration = TimeSpan.FromSeconds(3),
                BackgroundColor = Color.FromArgb(210, 251, 192, 45),
                MessageTextColor = Color.Black,
                Position = ToastPosition.Bottom
            };
            // Silent skips only the sound or vibration; the toast is still shown.
            if (!silent)
                BeepOrVibrateWarning();
            UserDialogs.Instance.Toast(toastConfig);
        }

        /// <summary>
        /// Unlike the toasts, this waits until the user dismisses the alert; a missing title or
        /// button text comes from WarehouseStrings.
        /// </summary>
        public static async Task ShowAlertAsync(string message, string title = null, string okText = null)
        {
            var config = new AlertConfig
            {
                Title = title ?? WarehouseStrings.Message,
                Message = message ?? "Message sin especificar",
                OkText = okText ?? WarehouseStrings.Accept,
            };
            await UserDialogs.Instance.AlertAsync(config);
        }

        /// <summary>
        /// Any alert setting other than Vibrate or Both, including an unknown value, plays the
        /// error sound. A FeatureNotSupportedException from the device is swallowed, so the caller
        /// still shows its toast.
        /// </summary>
        private static void BeepOrVibrateError()
        {
            try
            {
                switch (AppSettings.BarcodeAlert)
                {
                    case BarcodeAlertOption.Beep:
                        DependencyService.Get<ISoundHelper>().Error(); break;
                    case BarcodeAlertOption.Vibrate:
                        Vibration.Vibrate(); break;
                    case BarcodeAlertOption.Both:
                        DependencyService.Get<ISoundHelper>().Error();
                        Vibration.Vibrate();
                        break;
                    default:
                        DependencyService.Get<ISoundHelper>().Error(); break;
                }
            }
            catch (FeatureNotSupportedException) { }
        }

        /// <summary>
        /// Makes the same choice as BeepOrVibrateError but plays the warning sound.
        /// </summary>
        private static void BeepOrVibrateWarning()
        {
            try
            {
                switch (AppSettings.BarcodeAlert)
                {
                    case BarcodeAlertOption.Beep:
                        DependencyService.Get<ISoundHelper>().Warning(); break;
                    case BarcodeAlertOption.Vibrate:
                        Vibration.Vibrate(); break;
                    case BarcodeAlertOption.Both:
                        DependencyService.Get<ISoundHelper>().Warning();
                        Vibration.Vibrate();
                        break;
                    default:
                        DependencyService.Get<ISoundHelper>().Warning(); break;
                }
            }
            catch (FeatureNotSupportedException) { }
        }

        public static void ShowLoading(string message)
        {
            // Only one overlay is shown at a time, so the current one is hidden before the new
            // message replaces it.
            if (_loadingVisible)
                UserDialogs.Instance.HideLoading();
            UserDialogs.Instance.ShowLoading(message);
            _loadingMessages.Push(message);
            _loadingVisible = true;
        }

        public static void HideLoading()
        {
            var clear = false;
            // Example: after ShowLoading("A") and ShowLoading("B") the stack holds B over A. The
            // first HideLoading pops B, finds one message left and shows A again. The second pops
            // A, the count drops to zero and the overlay is removed.
            if (_loadingMessages.TryPop(out _))
            {
                clear = _loadingMessages.Count == 0;
                if (!clear && _loadingMessages.TryPeek(out string message))
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.ShowLoading(message);
                }
            }
            else if (_loadingVisible)
            {
                // Nothing to pop, but an overlay is still flagged visible, so it is hidden anyway.
                clear = true;
            }
            // Clearing resets both the stack and the flag, so the next ShowLoading starts from an
            // empty state.
            if (clear)
            {
                UserDialogs.Instance.HideLoading();
                _loadingMessages.Clear();
                _loadingVisible = false;
            }
        }
    }
}
