using Android.App;
using Android.Content;
using Warehouse.Controls.BarcodeScanner;

namespace Warehouse.Droid.Controls.BarcodeScanner
{
    /// <summary>
    /// Newland's scan service. Start sets its output to broadcast (ACTION_BAR_SCANCFG with EXTRA_SCAN_MODE 3), so it
    /// no longer types into the app; Stop sets it back to filling the focused field (mode 1, the service's default)
    /// for the other apps. Each read comes as nlscan.action.SCANNER_RESULT with the text in SCAN_BARCODE1, the
    /// symbology in SCAN_BARCODE_TYPE (-1 when unknown) and SCAN_STATE "ok", or "fail" when nothing was read.
    /// </summary>
    public class Newland : BroadcastScanner
    {
        const string ScannerResult = "nlscan.action.SCANNER_RESULT";
        const string ScannerConfig = "ACTION_BAR_SCANCFG";
        const int ModeFillFocusedField = 1;
        const int ModeBroadcast = 3;

        public Newland()
            : base(DeviceMaker.Is("Newland"), ScannerResult)
        {
        }

        public override void Start()
        {
            base.Start();
            if (Active)
            {
                SetOutputMode(ModeBroadcast);
            }
        }

        public override void Stop()
        {
            base.Stop();
            if (Active)
            {
                SetOutputMode(ModeFillFocusedField);
            }
        }

        protected override BarcodeEventArgs Read(Intent intent)
        {
            if (intent.GetStringExtra("SCAN_STATE") == "fail")
            {
                return null;
            }
            return new BarcodeEventArgs(intent.GetStringExtra("SCAN_BARCODE1"), SymbologyName(intent.GetIntExtra("SCAN_BARCODE_TYPE", -1)));
        }

        static void SetOutputMode(int mode)
        {
            try
            {
                Application.Context.SendBroadcast(new Intent(ScannerConfig).PutExtra("EXTRA_SCAN_MODE", mode));
            }
            catch (System.Exception)
            {
                // No scan service: the scanner stays as it is.
            }
        }
    }
}
