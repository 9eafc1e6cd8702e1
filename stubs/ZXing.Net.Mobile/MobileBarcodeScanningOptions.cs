// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanningOptions: the decoder settings a scanner page uses.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Read GS1-128: the leading FNC1 gives "]C1" and later ones a GS (0x1D) separator.</summary>
        public bool? AssumeGS1 { get; set; }
    }
}
