using Android.Content.PM;
using Warehouse.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Warehouse.Droid.Helpers.CameraHelperDroid))]

namespace Warehouse.Droid.Helpers
{
    /// <summary>
    /// Camera checks on Android: the shared CameraHelper asks for access; whether there is a camera at all is the
    /// phone's system feature.
    /// </summary>
    public class CameraHelperDroid : CameraHelper, ICameraHelper
    {
        public override bool IsCameraAvailable()
        {
            return Android.App.Application.Context.PackageManager.HasSystemFeature(PackageManager.FeatureCameraAny);
        }
    }
}
