// Stand-in for Mono.Android's Android.Webkit.CookieManager: the cookie store of the phone's web views. No web view
// signs in here (the sign-in stand-in needs none), so there is never a cookie to remove.
namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookies(IValueCallback callback)
        {
            callback?.OnReceiveValue(false);
        }

        public void Flush()
        {
        }
    }
}
