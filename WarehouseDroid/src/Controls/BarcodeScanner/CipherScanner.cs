using Android.Content;
using Warehouse.Controls.BarcodeScanner;

namespace Warehouse.Droid.Controls.BarcodeScanner
{
    /// <summary>
    /// The built-in scanner of CipherLab devices. With keyboard emulation off in the reader service's output
    /// settings, the service passes each barcode to the app in front as Intent_PASS_TO_APP; a read started by the
    /// software trigger comes as Intent_SOFTTRIGGER_DATA. Both carry the text in BcReaderData and the symbology in
    /// BcReaderCodeType. With emulation on, the barcode is typed instead and the KeyboardScanner takes it.
    /// </summary>
    public class CipherScanner : BroadcastScanner
    {
        const string PassToApp = "com.cipherlab.barcode.GeneralString.Intent_PASS_TO_APP";
        const string SoftTriggerData = "com.cipherlab.barcode.GeneralString.Intent_SOFTTRIGGER_DATA";

        public CipherScanner()
            : base(DeviceMaker.Contains("CipherLab"), PassToApp, SoftTriggerData)
        {
        }

        protected override BarcodeEventArgs Read(Intent intent)
        {
            return new BarcodeEventArgs(intent.GetStringExtra("BcReaderData"), SymbologyName(intent.GetIntExtra("BcReaderCodeType", -1)));
        }
    }
}
