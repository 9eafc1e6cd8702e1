// Stand-in for Xamarin.Essentials' AppInfo, DeviceDisplay and DeviceInfo: read from the phone's resources (stubs/Android),
// which take theme and display size from the environment; a smallest width of 600 dp or more makes a tablet.
using System;
using System.Reflection;
using Android.Content.Res;

namespace Xamarin.Essentials
{
    public enum AppTheme
    {
        Light = 1,
        Dark = 2
    }

    public static class AppInfo
    {
        public static AppTheme RequestedTheme =>
            (Resources.System.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes ? AppTheme.Dark : AppTheme.Light;

        /// <summary>The version of the app's package: the assembly of its activity.</summary>
        public static string VersionString
        {
            get
            {
                // The stub reads the version from the activity's assembly, while the real Android
                // AppInfo reads the package's versionName from the PackageManager. For example, an
                // informational version of "2.1.0+abc" gives "2.1.0". Without that attribute the
                // assembly version is cut to three parts, and "1.0.0" is the last fallback.
                var assembly = Platform.CurrentActivity?.GetType().Assembly ?? Assembly.GetEntryAssembly();
                return assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0]
                    ?? assembly?.GetName().Version?.ToString(3) ?? "1.0.0";
            }
        }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var metrics = Resources.System.DisplayMetrics;
                return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            }
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Only Phone or Tablet comes out here. The real Android code also reports TV, watch and
        /// car idioms from the UI mode type.
        /// </summary>
        public static DeviceIdiom Idiom => Resources.System.Configuration.SmallestScreenWidthDp >= 600 ? DeviceIdiom.Tablet : DeviceIdiom.Phone;

        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string _name;

        DeviceIdiom(string name)
        {
            _name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public bool Equals(DeviceIdiom other) => _name == other._name;

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string _name;

        DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }
}
