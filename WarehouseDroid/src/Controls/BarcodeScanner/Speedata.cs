using Android.Content;
using Warehouse.Controls.BarcodeScanner;

namespace Warehouse.Droid.Controls.BarcodeScanner
{
    /// <summary>
    /// The scan service of Speedata devices (their maker reads "alps"), with its output set to broadcast: each
    /// barcode comes as com.scanner.broadcast with the text in "data"; the older SE4500 service sends
    /// com.se4500.onDecodeComplete with the text in "se4500". Neither names the symbology.
    /// </summary>
    public class Speedata : BroadcastScanner
    {
        const string ScanBroadcast = "com.scanner.broadcast";
        const string Se4500DecodeComplete = "com.se4500.onDecodeComplete";

        public Speedata()
            : base(DeviceMaker.Is("alps"), ScanBroadcast, Se4500DecodeComplete)
        {
        }

        protected override BarcodeEventArgs Read(Intent intent)
        {
            return new BarcodeEventArgs(intent.GetStringExtra(intent.Action == Se4500DecodeComplete ? "se4500" : "data"), "");
        }
    }
}
