// Stand-in for Mono.Android's Android.Graphics.Color and Android.Graphics.Drawables: a colour and the drawable that holds it.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }

        public byte A => (byte)(Argb >> 24);

        public byte R => (byte)(Argb >> 16);

        public byte G => (byte)(Argb >> 8);

        public byte B => (byte)Argb;

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public int ToArgb() => Argb;
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
