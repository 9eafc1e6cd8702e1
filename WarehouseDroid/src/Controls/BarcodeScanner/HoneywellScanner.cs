using System;
using System.Threading.Tasks;
using Honeywell.AIDC.CrossPlatform;
using Warehouse.Controls.BarcodeScanner;
using Xamarin.Forms;

namespace Warehouse.Droid.Controls.BarcodeScanner
{
    /// <summary>
    /// The built-in scanner of Honeywell and Intermec devices, through Honeywell's SDK. While the app has the reader
    /// open, the scanner's output comes to it instead of the keyboard wedge; closing the reader hands it back.
    /// </summary>
    public class HoneywellScanner : IBarcodeScanner
    {
        readonly BarcodeReader _reader;
        Task _pending = Task.CompletedTask;
        bool _started;

        public HoneywellScanner()
        {
            try
            {
                _reader = new BarcodeReader(Android.App.Application.Context);
                _reader.BarcodeDataReady += OnBarcodeDataReady;
                Active = DeviceMaker.Contains("Honeywell") || DeviceMaker.Contains("Intermec");
            }
            catch (Exception)
            {
                // No SDK on this device.
                Active = false;
            }
        }

        public bool Active { get; set; }

        public event EventHandler BarcodeScanned;

        public void Start()
        {
            if (!Active || _started)
            {
                return;
            }
            _started = true;
            _pending = OpenOrClose(_pending);
        }

        public void Stop()
        {
            if (!_started)
            {
                return;
            }
            _started = false;
            _pending = OpenOrClose(_pending);
        }

        /// <summary>
        /// Once the previous open or close has finished, opens or closes the reader to match whether the scanner is
        /// started, so a Stop that comes while the reader is still opening closes it again.
        /// </summary>
        async Task OpenOrClose(Task previous)
        {
            await previous;
            try
            {
                if (_started && !_reader.IsReaderOpened)
                {
                    await _reader.OpenAsync();
                }
                else if (!_started && _reader.IsReaderOpened)
                {
                    await _reader.CloseAsync();
                }
            }
            catch (Exception)
            {
                // The reader stays as it was; the next Start or Stop tries again.
            }
        }

        void OnBarcodeDataReady(object sender, BarcodeDataArgs e)
        {
            // The SDK calls from a worker thread; the app's handlers run on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                var data = e.Data?.TrimEnd('\r', '\n', '\t');
                if (_started && Active && !string.IsNullOrEmpty(data))
                {
                    BarcodeScanned?.Invoke(this, new BarcodeEventArgs(data, e.SymbologyName ?? ""));
                }
            });
        }
    }
}
