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

        public Task<Result> OpenAsync() => Task.Run(() =>
        {
            if (!IsHoneywellDevice())
            {
                return new Result(Result.Codes.NO_ACTIVE_CONNECTION);
            }
            lock (OpenReaders)
            {
                if (OpenReaders.Contains(this))
                {
                    return new Result(Result.Codes.READER_ALREADY_OPENED);
                }
                OpenReaders.Add(this);
            }
            return new Result(Result.Codes.SUCCESS);
        });

        public Task<Result> CloseAsync() => Task.Run(() =>
        {
            lock (OpenReaders)
            {
                return OpenReaders.Remove(this)
                    ? new Result(Result.Codes.SUCCESS)
                    : new Result(Result.Codes.NO_ACTIVE_CONNECTION);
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

        public class Result
        {
            public Result(Codes code)
            {
                Code = code;
            }

            public enum Codes
            {
                SUCCESS,
                READER_ALREADY_OPENED,
                NO_ACTIVE_CONNECTION
            }

            public Codes Code { get; }
        }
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
