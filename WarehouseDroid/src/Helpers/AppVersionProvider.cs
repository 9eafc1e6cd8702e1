using Warehouse.Controls;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Warehouse.Droid.Helpers.AppVersionProvider))]

namespace Warehouse.Droid.Helpers
{
    /// <summary>
    /// The version name of the app's package, shown on the login page.
    /// </summary>
    public class AppVersionProvider : IAppVersionProvider
    {
        public string AppVersion => AppInfo.VersionString;
    }
}
