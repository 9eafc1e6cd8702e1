using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Warehouse.Controls.BarcodeScanner;

namespace Warehouse.Droid.Controls.BarcodeScanner
{
    /// <summary>
    /// A scanner whose vendor scan service broadcasts each decoded barcode as an intent. Start registers the
    /// receiver, Stop unregisters it. Android delivers the broadcasts on the UI thread.
    /// </summary>
    public abstract class BroadcastScanner : BroadcastReceiver, IBarcodeScanner
    {
        readonly IntentFilter _filter = new IntentFilter();
        bool _started;

        protected BroadcastScanner(bool active, params string[] actions)
        {
            Active = active;
            foreach (var action in actions)
            {
                _filter.AddAction(action);
            }
        }

        public bool Active { get; set; }

        public event EventHandler BarcodeScanned;

        public virtual void Start()
        {
            if (!Active || _started)
            {
                return;
            }
            try
            {
                Application.Context.RegisterReceiver(this, _filter);
                _started = true;
            }
            catch (Exception)
            {
                // Without the receiver the scanner stays silent; the app goes on without it.
            }
        }

        public virtual void Stop()
        {
            if (!_started)
            {
                return;
            }
            _started = false;
            try
            {
                Application.Context.UnregisterReceiver(this);
            }
            catch (Exception)
            {
                // Already unregistered.
            }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            var scan = intent == null ? null : Read(intent);
            var data = scan?.Barcode?.TrimEnd('\r', '\n', '\t');
            if (_started && Active && !string.IsNullOrEmpty(data))
            {
                BarcodeScanned?.Invoke(this, new BarcodeEventArgs(data, scan.Type ?? ""));
            }
        }

        /// <summary>
        /// The barcode and symbology the intent carries, or null when it carries none (e.g. a failed read).
        /// </summary>
        protected abstract BarcodeEventArgs Read(Intent intent);

        /// <summary>
        /// A vendor's symbology number as the event's type; "" when the vendor does not know it (a negative number).
        /// </summary>
        protected static string SymbologyName(int symbology)
        {
            return symbology < 0 ? "" : symbology.ToString(CultureInfo.InvariantCulture);
        }
    }
}
