// Stand-in for Honeywell's Honeywell.AIDC.CrossPlatform scanner SDK: the barcode reader of a Honeywell (or Intermec)
// device. It opens only on such a device; while open it has the scan engine's output (not the keyboard wedge), and
// raises BarcodeDataReady on a worker thread, as the SDK does, for each barcode the device decodes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;

namespace Honeywell.AIDC.CrossPlatform
{
    public class BarcodeReader
    {
        static readonly List<BarcodeReader> OpenReaders = new List<BarcodeReader>();

        public BarcodeReader(object context = null)
        {
        }

        public event EventHandler<BarcodeDataArgs> BarcodeDataReady;

        public bool IsReaderOpened
        {
            get
            {
                lock (OpenReaders)
                {
                    return OpenReaders.Contains(this);
                }
            }
        }

        /// <summary>Opens the reader; it stays closed off a Honeywell device. The app reads no result code.</summary>
        public Task OpenAsync() => Task.Run(() =>
        {
            if (!IsHoneywellDevice())
            {
                return;
            }
            lock (OpenReaders)
            {
                if (!OpenReaders.Contains(this))
                {
                    OpenReaders.Add(this);
                }
            }
        });

        public Task CloseAsync() => Task.Run(() =>
        {
            lock (OpenReaders)
            {
                OpenReaders.Remove(this);
            }
        });

        /// <summary>
        /// The device's scan engine: hands a decoded barcode to the open reader, which raises BarcodeDataReady on a worker
        /// thread. False when no reader is open (the device then types the code through its keyboard wedge).
        /// </summary>
        public static bool Decode(string data, string symbologyName)
        {
            BarcodeReader reader;
            lock (OpenReaders)
            {
                if (OpenReaders.Count == 0)
                {
                    return false;
                }
                reader = OpenReaders[OpenReaders.Count - 1];
            }
            var args = new BarcodeDataArgs(data, symbologyName);
            Task.Run(() => reader.BarcodeDataReady?.Invoke(reader, args));
            return true;
        }

        static bool IsHoneywellDevice() =>
            new[] { Build.Manufacturer, Build.Brand }.Any(name => name.Contains("Honeywell", StringComparison.OrdinalIgnoreCase)
                || name.Contains("Intermec", StringComparison.OrdinalIgnoreCase));
    }

    public class BarcodeDataArgs : EventArgs
    {
        public BarcodeDataArgs(string data, string symbologyName)
        {
            Data = data;
            SymbologyName = symbologyName;
        }

        public string Data { get; }

        public string SymbologyName { get; }
    }
}
