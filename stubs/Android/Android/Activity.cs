// Stand-in for Mono.Android's Android.App.Activity: the lifecycle, key and permission-result callbacks, run on the UI thread as Android runs them.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// The Perform methods play the system's part and run each callback on the single UI thread
    /// while the caller waits. A Back key press becomes OnBackPressed on key up.
    /// </summary>
    public class Activity : Context
    {
        public virtual Window Window { get; } = new Window();

        public bool IsFinishing { get; private set; }

        /// <summary>
        /// Only sets the flag; Android also takes a finishing activity through pause, stop and
        /// destroy, none of which runs here.
        /// </summary>
        public void Finish() => IsFinishing = true;

        /// <summary>The phone's permission dialog: it grants what the app asks for and answers through OnRequestPermissionsResult.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = Array.ConvertAll(permissions, p => Permission.Granted);
            UiThread.Instance.Post(_ => OnRequestPermissionsResult(requestCode, permissions, results), null);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            switch (e.Action)
            {
                case KeyEventActions.Down:
                    return OnKeyDown(e.KeyCode, e);
                case KeyEventActions.Up:
                    return OnKeyUp(e.KeyCode, e);
                default:
                    return false;
            }
        }

        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => keyCode == Keycode.Back;

        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && !e.IsCanceled)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        // What Android's ActivityThread does: each callback runs on the UI thread; the caller waits for it.
        public void PerformCreate(Bundle savedInstanceState) => UiThread.Instance.Run(() => OnCreate(savedInstanceState));

        public void PerformStart() => UiThread.Instance.Run(OnStart);

        public void PerformRestart() => UiThread.Instance.Run(OnRestart);

        public void PerformResume() => UiThread.Instance.Run(OnResume);

        public void PerformPause() => UiThread.Instance.Run(OnPause);

        public void PerformStop() => UiThread.Instance.Run(OnStop);

        public bool PerformKeyEvent(KeyEvent e)
        {
            var handled = false;
            UiThread.Instance.Run(() => handled = DispatchKeyEvent(e));
            return handled;
        }

        public void PerformBackPressed() => UiThread.Instance.Run(OnBackPressed);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string RoundIcon { get; set; }

        public string Theme { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }
}
