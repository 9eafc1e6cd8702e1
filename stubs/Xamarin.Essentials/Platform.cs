// Stand-in for Xamarin.Essentials' Android Platform class: the current activity and the permission results it hands on.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) =>
            Permissions.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    /// <summary>What a phone without the feature throws; every feature the app uses is there, so nothing throws it here.</summary>
    public class FeatureNotSupportedException : System.NotSupportedException
    {
    }
}
