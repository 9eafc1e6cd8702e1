// Stand-in for Lottie.Forms' AnimationView, AnimationSource and RepeatMode: the animation's settings are kept (nothing is drawn); a tap raises Clicked.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum AnimationSource
    {
        EmbeddedResource = 3
    }

    public enum RepeatMode
    {
        Reverse = 2
    }

    public class AnimationView : View
    {
        /// <summary>The animation: here the embedded resource name (or a themed binding that yields one).</summary>
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView), null);

        public AnimationView()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
            GestureRecognizers.Add(tap);
        }

        public event EventHandler Clicked;

        public object Animation
        {
            get => GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public AnimationSource AnimationSource { get; set; }

        public bool AutoPlay { get; set; }

        public int RepeatCount { get; set; }

        public RepeatMode RepeatMode { get; set; }

        public float Speed { get; set; } = 1;
    }
}
