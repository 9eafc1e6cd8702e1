using System;
using Android.OS;

namespace Warehouse.Droid.Controls.BarcodeScanner
{
    /// <summary>
    /// The device's maker as MainActivity tells it: Build.Manufacturer or Build.Brand, case ignored.
    /// </summary>
    internal static class DeviceMaker
    {
        public static bool Is(string name)
        {
            return Build.Manufacturer.Equals(name, StringComparison.InvariantCultureIgnoreCase) || Build.Brand.Equals(name, StringComparison.InvariantCultureIgnoreCase);
        }

        public static bool Contains(string name)
        {
            return Build.Manufacturer.Contains(name, StringComparison.InvariantCultureIgnoreCase) || Build.Brand.Contains(name, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
