// Stand-in for Mono.Android's Android.Content.Res.Resources: the phone's display metrics and UI mode, read from the
// environment (WAREHOUSE_DEVICE_DISPLAY=1080x1920, WAREHOUSE_DEVICE_DENSITY=2.625, WAREHOUSE_DEVICE_THEME=Light|Dark).
using System;
using System.Globalization;

namespace Android.Content.Res
{
    /// <summary>
    /// Builds new metrics and a new configuration from the environment on each read. For 1080x1920
    /// at density 2.625, the smallest width is 1080 / 2.625, truncated to 411 dp.
    /// </summary>
    public class Resources
    {
        public static Resources System { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics
        {
            get
            {
                var size = (Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_DISPLAY") ?? "1080x1920").Split('x', 'X');
                var density = Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_DENSITY") ?? "2.625";
                return new Android.Util.DisplayMetrics
                {
                    WidthPixels = int.Parse(size[0], CultureInfo.InvariantCulture),
                    HeightPixels = int.Parse(size[1], CultureInfo.InvariantCulture),
                    Density = float.Parse(density, CultureInfo.InvariantCulture)
                };
            }
        }

        public Configuration Configuration
        {
            get
            {
                var metrics = DisplayMetrics;
                var dark = string.Equals(Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_THEME"), "Dark", StringComparison.OrdinalIgnoreCase);
                return new Configuration
                {
                    UiMode = dark ? UiMode.NightYes : UiMode.NightNo,
                    SmallestScreenWidthDp = (int)(Math.Min(metrics.WidthPixels, metrics.HeightPixels) / metrics.Density)
                };
            }
        }
    }

    public class Configuration
    {
        public UiMode UiMode { get; set; }

        public int SmallestScreenWidthDp { get; set; }
    }

    [Flags]
    public enum UiMode
    {
        NightNo = 0x10,
        NightYes = 0x20,
        NightMask = 0x30
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }
    }
}
