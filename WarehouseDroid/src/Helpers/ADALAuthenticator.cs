using Android.Webkit;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Warehouse.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Warehouse.Droid.Helpers.ADALAuthenticator))]

namespace Warehouse.Droid.Helpers
{
    /// <summary>
    /// ADAL's sign-in runs as an activity started from the app's activity; its web view keeps the session in cookies,
    /// which signing out clears.
    /// </summary>
    public class ADALAuthenticator : IADALAuthenticator
    {
        public PlatformParameters GetPlatformParameters()
        {
            return new PlatformParameters(Xamarin.Essentials.Platform.CurrentActivity);
        }

        public void ClearCookies()
        {
            CookieManager.Instance.RemoveAllCookies(null);
            CookieManager.Instance.Flush();
        }
    }
}
