// Stand-in for Mono.Android's Android.Webkit.CookieManager: the cookie store of the phone's web views (where a sign-in
// page keeps its session), which the app can clear.
using System.Collections.Generic;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public class CookieManager
    {
        readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

        public static CookieManager Instance { get; } = new CookieManager();

        public void SetCookie(string url, string value)
        {
            lock (_cookies)
            {
                _cookies[url] = value;
            }
        }

        public bool HasCookies()
        {
            lock (_cookies)
            {
                return _cookies.Count > 0;
            }
        }

        public void RemoveAllCookies(IValueCallback callback)
        {
            bool removed;
            lock (_cookies)
            {
                removed = _cookies.Count > 0;
                _cookies.Clear();
            }
            callback?.OnReceiveValue(removed);
        }

        public void Flush()
        {
        }
    }
}
