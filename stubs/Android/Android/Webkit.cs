// Stand-in for Mono.Android's Android.Webkit.CookieManager: the cookie store of the phone's web views. No web view
// signs in here (the sign-in stand-in needs none), so there is never a cookie to remove.
namespace Android.Webkit
{
    /// <summary>The app passes no callback.</summary>
    public interface IValueCallback
    {
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookies(IValueCallback callback)
        {
        }

        public void Flush()
        {
        }
    }
}
