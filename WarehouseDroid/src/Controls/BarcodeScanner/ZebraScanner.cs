using Android.Content;
using Warehouse.Controls.BarcodeScanner;

namespace Warehouse.Droid.Controls.BarcodeScanner
{
    /// <summary>
    /// Zebra's DataWedge. The DataWedge profile associated with this app has keystroke output off and intent output
    /// on, delivered as a broadcast with the action below; DataWedge puts the text in
    /// com.symbol.datawedge.data_string (GS1 separators kept) and the symbology in com.symbol.datawedge.label_type
    /// (e.g. LABEL-TYPE-EAN128). Without such a profile DataWedge types the barcode and the KeyboardScanner takes it.
    /// </summary>
    public class ZebraScanner : BroadcastScanner
    {
        public const string ScanAction = "com.warehouse.droid.SCAN";

        public ZebraScanner()
            : base(DeviceMaker.Contains("Zebra"), ScanAction)
        {
        }

        protected override BarcodeEventArgs Read(Intent intent)
        {
            return new BarcodeEventArgs(intent.GetStringExtra("com.symbol.datawedge.data_string"), intent.GetStringExtra("com.symbol.datawedge.label_type"));
        }
    }
}
