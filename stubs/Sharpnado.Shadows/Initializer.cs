// Stand-in for Sharpnado.Shadows' Initializer (namespace Sharpnado.Shades): no shadow renderer exists here, so there is nothing to set up.
namespace Sharpnado.Shades
{
    public static class Initializer
    {
        /// <summary>The real package registers its renderers and logger here.</summary>
        public static void Initialize(bool loggerEnable, bool debugLogEnable = false)
        {
        }
    }
}
