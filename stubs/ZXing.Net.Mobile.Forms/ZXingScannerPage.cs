// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage: the camera is the device, which hands the page decoded text or frames to decode with ZXing.Net.
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        private readonly BarcodeReaderGeneric _reader;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            _reader = new BarcodeReaderGeneric
            {
                Options = new DecodingOptions { TryHarder = true, AssumeGS1 = options?.AssumeGS1 ?? false }
            };
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        /// <summary>The camera runs while the page is shown, unless the app stops it.</summary>
        public bool IsScanning { get; set; }

        public bool IsTorchOn { get; private set; }

        public void ToggleTorch()
        {
            IsTorchOn = !IsTorchOn;
        }

        /// <summary>
        /// The device's camera hands over a frame (any ZXing luminance source, e.g. RGBLuminanceSource
        /// over a picture's pixels). While scanning, a barcode found in it is reported; returns the result.
        /// </summary>
        public Result ScanFrame(LuminanceSource frame)
        {
            if (!IsScanning)
                return null;
            Result result = _reader.Decode(frame);
            if (result != null)
                OnScanResult?.Invoke(result);
            return result;
        }

        /// <summary>The device's camera decoded a barcode itself and hands over its text.</summary>
        public Result ScanText(string text, BarcodeFormat format = BarcodeFormat.CODE_128)
        {
            if (!IsScanning)
                return null;
            var result = new Result(text, null, null, format);
            OnScanResult?.Invoke(result);
            return result;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
