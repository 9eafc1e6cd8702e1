// Stand-in for what Xamarin.Forms.Platform.Android shows on the phone's screen: the open dialogs (alerts, action
// sheets, prompts), the last toast and the loading indicator, for the Device to show and answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public enum PhoneDialogKind
    {
        Alert,
        ActionSheet,
        Prompt
    }

    /// <summary>An open dialog. Answer it with one of its buttons, or Cancel it as Back or a tap outside does.</summary>
    public sealed class PhoneDialog
    {
        readonly Action<string, string> _answer;

        internal PhoneDialog(PhoneDialogKind kind, string title, string message, IEnumerable<string> buttons, Action<string, string> answer)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToList();
            _answer = answer;
        }

        public PhoneDialogKind Kind { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>Alert: accept (if any) then cancel. Action sheet: its buttons, destruction, cancel. Prompt: accept, cancel.</summary>
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>The prompt's text field.</summary>
        internal string Text { get; set; }

        /// <summary>Taps the button with this text (for a prompt's accept button, the field holds <paramref name="text"/> if given).</summary>
        public void Answer(string button, string text = null)
        {
            if (!Buttons.Contains(button))
            {
                throw new ArgumentException($"The dialog has no button \"{button}\".", nameof(button));
            }
            Close(button, text ?? Text);
        }

        public void Cancel() => Close(null, null);

        void Close(string button, string text) => UiThread.Instance.Run(() =>
        {
            if (PhoneScreen.Remove(this))
            {
                _answer(button, text);
            }
        });
    }

    public static class PhoneScreen
    {
        static readonly object Subscriber = new object();
        static readonly List<PhoneDialog> OpenDialogs = new List<PhoneDialog>();
        static readonly List<(ProgressDialog Dialog, string Text)> Progress = new List<(ProgressDialog, string)>();

        /// <summary>The open dialogs, oldest first; the last one is on top.</summary>
        public static IReadOnlyList<PhoneDialog> Dialogs
        {
            get
            {
                lock (OpenDialogs)
                {
                    return OpenDialogs.ToList();
                }
            }
        }

        public static PhoneDialog TopDialog => Dialogs.LastOrDefault();

        public static string LastToast { get; private set; }

        /// <summary>The loading indicator's text, or null when none is shown.</summary>
        public static string LoadingText
        {
            get
            {
                lock (Progress)
                {
                    return Progress.Count > 0 ? Progress[Progress.Count - 1].Text : null;
                }
            }
        }

        /// <summary>The last exception nothing caught on the UI thread (which would end the app on a real phone).</summary>
        public static Exception LastCrash { get; private set; }

        /// <summary>How many times the phone has vibrated.</summary>
        public static int Vibrations { get; private set; }

        /// <summary>Waits until the UI thread has nothing queued or running; false if that takes longer than the timeout.</summary>
        public static bool WaitForIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!UiThread.Instance.IsIdle)
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void RunOnUiThread(Action action) => UiThread.Instance.Run(action);

        internal static void ShowToast(string text) => LastToast = text;

        internal static void Crashed(Exception e) => LastCrash = e;

        internal static void Vibrated() => Vibrations++;

        internal static void ShowProgress(ProgressDialog dialog, string text)
        {
            lock (Progress)
            {
                Progress.Add((dialog, text));
            }
        }

        internal static void HideProgress(ProgressDialog dialog)
        {
            lock (Progress)
            {
                Progress.RemoveAll(p => p.Dialog == dialog);
            }
        }

        // As the Android platform does: Page.DisplayAlert/DisplayActionSheet/DisplayPromptAsync arrive as messages.
        internal static void SubscribeToDialogs()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, "Xamarin.SendAlert");
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, "Xamarin.ShowActionSheet");
            MessagingCenter.Unsubscribe<Page, PromptArguments>(Subscriber, "Xamarin.SendPrompt");
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, "Xamarin.SendAlert", (page, a) =>
                Add(new PhoneDialog(PhoneDialogKind.Alert, a.Title, a.Message, new[] { a.Accept, a.Cancel },
                    (button, text) => a.SetResult(button != null && button == a.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, "Xamarin.ShowActionSheet", (page, a) =>
                Add(new PhoneDialog(PhoneDialogKind.ActionSheet, a.Title, null, (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }),
                    (button, text) => a.SetResult(button))));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, "Xamarin.SendPrompt", (page, a) =>
                Add(new PhoneDialog(PhoneDialogKind.Prompt, a.Title, a.Message, new[] { a.Accept, a.Cancel },
                    (button, text) => a.SetResult(button != null && button == a.Accept ? text ?? "" : null))
                {
                    Text = a.InitialValue
                }));
        }

        static void Add(PhoneDialog dialog)
        {
            lock (OpenDialogs)
            {
                OpenDialogs.Add(dialog);
            }
        }

        internal static bool Remove(PhoneDialog dialog)
        {
            lock (OpenDialogs)
            {
                return OpenDialogs.Remove(dialog);
            }
        }
    }
}
