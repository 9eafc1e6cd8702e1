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

    /// <summary>
    /// The phone's Xamarin.Forms platform, started once as MainActivity starts it, so that DependencyService finds
    /// the head's services (HTTP handler, ...) and Application can be created.
    /// </summary>
    static class Phone
    {
        private static readonly object Gate = new object();
        private static bool _started;

        public static void Start()
        {
            lock (Gate)
            {
                if (_started)
                    return;
                // The head's assembly is loaded before DependencyService first looks for [assembly: Dependency].
                _ = typeof(Warehouse.Droid.MainActivity).Assembly;
                Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
                _started = true;
            }
        }
    }
}
