// Stand-in for Mono.Android's Android.Media.ToneGenerator: the phone's tone player; each tone played is recorded, in
// order, for the screen (the Device) to show.
using System;
using System.Collections.Generic;

namespace Android.Media
{
    public enum Stream
    {
        Notification = 5
    }

    public enum Tone
    {
        SupError = 21,
        PropBeep2 = 28
    }

    public class ToneGenerator
    {
        public const int MaxVolume = 100;

        static readonly List<Tone> PlayedTones = new List<Tone>();
        bool _released;

        public ToneGenerator(Stream streamType, int volume)
        {
        }

        /// <summary>The tones played so far, oldest first.</summary>
        public static IReadOnlyList<Tone> Played
        {
            get
            {
                lock (PlayedTones)
                {
                    return PlayedTones.ToArray();
                }
            }
        }

        public bool StartTone(Tone toneType, int durationMs)
        {
            if (_released)
            {
                throw new InvalidOperationException("The tone generator has been released.");
            }
            lock (PlayedTones)
            {
                PlayedTones.Add(toneType);
            }
            return true;
        }

        public void Release() => _released = true;
    }
}
