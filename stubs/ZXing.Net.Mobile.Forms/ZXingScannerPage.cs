// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage: the camera is the device, which hands the page the text it decoded.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        /// <summary>The device's camera decodes, so the decoder options are not used here.</summary>
        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        /// <summary>The camera runs while the page is shown, unless the app stops it.</summary>
        public bool IsScanning { get; set; }

        /// <summary>The torch is the device's; nothing on the text screen shows it.</summary>
        public void ToggleTorch()
        {
        }

        /// <summary>The device's camera decoded a barcode and hands over its text; while scanning, the page reports it.</summary>
        public void ScanText(string text)
        {
            if (IsScanning)
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.CODE_128));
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
