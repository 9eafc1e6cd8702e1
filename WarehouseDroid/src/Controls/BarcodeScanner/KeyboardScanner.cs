using System;
using System.Text;
using Android.Views;
using Warehouse.Controls.BarcodeScanner;

namespace Warehouse.Droid.Controls.BarcodeScanner
{
    /// <summary>
    /// A scanner that types, as a keyboard wedge or a Bluetooth scanner does. MainActivity hands it every key-up
    /// that no view took (keys typed into a focused entry never come here); it gathers the characters until Enter
    /// and raises them as one barcode. Key events come on the UI thread, so it raises there.
    /// </summary>
    public class KeyboardScanner : IBarcodeScanner
    {
        const char GroupSeparator = (char)29;

        readonly StringBuilder _buffer = new StringBuilder();
        bool _started;

        public KeyboardScanner()
        {
            // Any device may have a wedge or a paired scanner.
            Active = true;
        }

        public bool Active { get; set; }

        public event EventHandler BarcodeScanned;

        public void Start()
        {
            _buffer.Clear();
            _started = Active;
        }

        public void Stop()
        {
            _buffer.Clear();
            _started = false;
        }

        public void KeyPressed(KeyEvent e)
        {
            if (!_started || !Active || e == null || e.Action != KeyEventActions.Up || e.IsCanceled)
            {
                return;
            }
            if (e.KeyCode == Keycode.Enter || e.KeyCode == Keycode.NumpadEnter)
            {
                if (_buffer.Length > 0)
                {
                    var code = _buffer.ToString();
                    _buffer.Clear();
                    BarcodeScanned?.Invoke(this, new BarcodeEventArgs(code, ""));
                }
                return;
            }
            // 0 for keys that type nothing (Shift, Back, trigger keys...), negative for a dead accent key. The GS1
            // group separator comes as Ctrl+], which types nothing either.
            var ch = e.KeyCode == Keycode.RightBracket && (e.MetaState & MetaKeyStates.CtrlOn) != 0 ? GroupSeparator : e.GetUnicodeChar(e.MetaState);
            if (ch >= ' ' || ch == GroupSeparator)
            {
                _buffer.Append((char)ch);
            }
        }
    }
}
