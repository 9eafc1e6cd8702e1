using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The app keeps process-wide state (settings cache, Realm stores, Xamarin.Forms' current application),
// so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Warehouse.Tests
{
    static class TestSetup
    {
        /// <summary>The phone's data folder (settings) is a fresh temporary folder for the test run.</summary>
        [ModuleInitializer]
        internal static void Init()
        {
            var dir = Path.Combine(Path.GetTempPath(), "warehouse-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("WAREHOUSE_DEVICE_DATA", dir);
        }
    }
}
