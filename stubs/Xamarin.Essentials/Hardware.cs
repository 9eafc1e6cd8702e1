// Stand-in for Xamarin.Essentials' Vibration and Flashlight: the phone's vibrator (stubs/Android) and its torch, which nothing shows.
using System.Threading.Tasks;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate() => Vibrator.Default.Vibrate(500);
    }

    /// <summary>The phone's torch; nothing on the text screen shows it.</summary>
    public static class Flashlight
    {
        public static Task TurnOnAsync() => Task.CompletedTask;

        public static Task TurnOffAsync() => Task.CompletedTask;
    }
}
