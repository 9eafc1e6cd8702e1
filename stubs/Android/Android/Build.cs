// Stand-in for Mono.Android's Android.OS.Build: the device's maker and brand, which the phone (the Device) sets.
namespace Android.OS
{
    public static class Build
    {
        static string _manufacturer = "unknown";
        static string _brand = "unknown";

        public static string Manufacturer
        {
            get => _manufacturer;
            set => _manufacturer = string.IsNullOrEmpty(value) ? "unknown" : value;
        }

        public static string Brand
        {
            get => _brand;
            set => _brand = string.IsNullOrEmpty(value) ? "unknown" : value;
        }
    }
}
