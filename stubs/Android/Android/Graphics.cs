// Stand-in for Mono.Android's Android.Graphics.Color and Android.Graphics.Drawables: the colours and the drawable MainActivity
// gives its window's background.
namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        Color(int argb)
        {
            _argb = argb;
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
    }

    /// <summary>A drawable of one colour; the text screen draws none, so the colour is not kept.</summary>
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }
}
