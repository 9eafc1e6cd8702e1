// Stand-in for Xamarin.Essentials' Vibration and Flashlight: the phone's vibrator (stubs/Android) and its torch.
using System;
using System.Threading.Tasks;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

        public static void Vibrate(TimeSpan duration) => Vibrator.Default.Vibrate((long)duration.TotalMilliseconds);
    }

    public static class Flashlight
    {
        static bool _on;

        public static Task TurnOnAsync()
        {
            _on = true;
            return Task.CompletedTask;
        }

        public static Task TurnOffAsync()
        {
            _on = false;
            return Task.CompletedTask;
        }
    }
}
