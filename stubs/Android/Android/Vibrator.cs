// Stand-in for Mono.Android's Android.OS.Vibrator: the phone's vibrator; each vibration is counted on the phone's screen state.
using Xamarin.Forms.Platform.Android;

namespace Android.OS
{
    public class Vibrator
    {
        public static Vibrator Default { get; } = new Vibrator();

        public void Vibrate(long milliseconds) => PhoneScreen.Vibrated();
    }
}
