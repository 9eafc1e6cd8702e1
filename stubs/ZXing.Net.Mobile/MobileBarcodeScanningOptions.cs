// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanningOptions: the decoder settings the app hands the scanner page.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Read GS1-128; the app sets it from its Enabled128 setting (the device's camera does the decoding).</summary>
        public bool? AssumeGS1 { get; set; }
    }
}
