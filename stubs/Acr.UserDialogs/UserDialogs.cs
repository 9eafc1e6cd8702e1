// Stand-in for the Acr.UserDialogs package: alerts and confirms open as Xamarin.Forms dialogs on the current page;
// toasts and the loading indicator are shown with the phone's Android Toast and ProgressDialog (stubs/Android).
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Init must run before Instance is read. Alerts and confirms go through Xamarin.Forms
    /// DisplayAlert on the main thread, so the Xamarin.Forms application needs a main page.
    /// </summary>
    public static class UserDialogs
    {
        static IUserDialogs _instance;

        public static IUserDialogs Instance => _instance ?? throw new InvalidOperationException("Call UserDialogs.Init(Activity) from the activity first.");

        public static void Init(Activity activity) => _instance = new AndroidUserDialogs(activity);
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();

        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        IDisposable Toast(ToastConfig cfg);
    }

    // The app passes no mask (the loading indicator's only setting).
    public enum MaskType
    {
    }

    public enum ToastPosition
    {
        Bottom
    }

    public class AlertConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; } = "Ok";
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);

        public System.Drawing.Color? BackgroundColor { get; set; }

        public System.Drawing.Color? MessageTextColor { get; set; }

        public ToastPosition Position { get; set; }
    }

    sealed class AndroidUserDialogs : IUserDialogs
    {
        readonly Activity _activity;
        readonly object _gate = new object();
        ProgressDialog _loading;

        public AndroidUserDialogs(Activity activity)
        {
            _activity = activity;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (_gate)
            {
                _loading?.Dismiss();
                _loading = ProgressDialog.Show(_activity, null, title);
            }
        }

        public void HideLoading()
        {
            lock (_gate)
            {
                _loading?.Dismiss();
                _loading = null;
            }
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) =>
            AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText ?? "Ok" }, cancelToken);

        /// <summary>
        /// The cancel token is ignored here, so the dialog stays until it is answered;
        /// Acr.UserDialogs closes it when the token is cancelled.
        /// </summary>
        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) =>
            Device.InvokeOnMainThreadAsync(() => CurrentPage().DisplayAlert(config.Title, config.Message, config.OkText ?? "Ok"));

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) =>
            Device.InvokeOnMainThreadAsync(() => CurrentPage().DisplayAlert(title, message, okText ?? "Ok", cancelText ?? "Cancel"));

        /// <summary>
        /// Colours and position are not applied, and disposing the result does nothing, whereas
        /// Acr.UserDialogs can dismiss a toast on dispose.
        /// </summary>
        public IDisposable Toast(ToastConfig cfg)
        {
            Android.Widget.Toast.MakeText(_activity, cfg.Message, cfg.Duration.TotalSeconds > 2 ? ToastLength.Long : ToastLength.Short).Show();
            return new NoDismiss();
        }

        // The page on screen: the top modal page, else the main page.
        static Page CurrentPage()
        {
            var main = Xamarin.Forms.Application.Current?.MainPage ?? throw new InvalidOperationException("No page is shown to hold the dialog.");
            return main.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        // A toast goes away by itself.
        sealed class NoDismiss : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
