using System;
using Android.Media;
using Warehouse.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Warehouse.Droid.Helpers.SoundHelper))]

namespace Warehouse.Droid.Helpers
{
    /// <summary>
    /// Error and warning sounds through the phone's tone generator. A tone plays while the app goes on; a new one cuts
    /// the last one short.
    /// </summary>
    public class SoundHelper : ISoundHelper
    {
        ToneGenerator _toneGenerator;

        public void Error()
        {
            Play(Tone.SupError, 500);
        }

        public void Warning()
        {
            Play(Tone.PropBeep2, 200);
        }

        void Play(Tone tone, int durationMs)
        {
            try
            {
                _toneGenerator?.Release();
                _toneGenerator = new ToneGenerator(Stream.Notification, ToneGenerator.MaxVolume);
                _toneGenerator.StartTone(tone, durationMs);
            }
            catch (Exception)
            {
                // No sound is better than a crash; the alert itself still shows.
            }
        }
    }
}
