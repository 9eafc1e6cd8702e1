// Stand-in for Mono.Android's Android.Widget.Toast and Android.App.ProgressDialog: what they show goes to the phone's screen state.
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace Android.Widget
{
    /// <summary>
    /// Toasts ignore their length; the progress dialog shows its message, else its title.
    /// </summary>
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        string _text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };

        public void Show() => PhoneScreen.ShowToast(_text);
    }
}

namespace Android.App
{
    public class ProgressDialog
    {
        public static ProgressDialog Show(Context context, string title, string message)
        {
            var dialog = new ProgressDialog();
            PhoneScreen.ShowProgress(dialog, message ?? title ?? "");
            return dialog;
        }

        public void Dismiss() => PhoneScreen.HideProgress(this);
    }
}
