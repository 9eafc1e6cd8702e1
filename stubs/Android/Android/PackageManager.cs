// Stand-in for Mono.Android's Android.Content.PM.PackageManager: the phone's system
// features. It has a camera unless WAREHOUSE_DEVICE_CAMERA is "false".
using System;

namespace Android.Content.PM
{
    public class PackageManager
    {
        public const string FeatureCameraAny = "android.hardware.camera.any";

        internal static PackageManager Instance { get; } = new PackageManager();

        public bool HasSystemFeature(string featureName)
        {
            var camera = !string.Equals(Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_CAMERA"), "false", StringComparison.OrdinalIgnoreCase);
            return featureName.StartsWith("android.hardware.camera", StringComparison.Ordinal) && camera;
        }
    }
}
