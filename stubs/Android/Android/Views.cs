// Stand-in for Mono.Android's Android.Views: key events with a US key map, and the activity's window.
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
        Multiple = 2
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 0x1,
        AltOn = 0x2,
        ShiftLeftOn = 0x40,
        ShiftRightOn = 0x80,
        CtrlOn = 0x1000,
        CapsLockOn = 0x100000
    }

    [Flags]
    public enum KeyEventFlags
    {
        SoftKeyboard = 0x2,
        Canceled = 0x20
    }

    public enum Keycode
    {
        Unknown = 0, Home = 3, Back = 4,
        Num0 = 7, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
        Star = 17, Pound = 18, DpadUp = 19, DpadDown, DpadLeft, DpadRight, DpadCenter, VolumeUp, VolumeDown,
        A = 29, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Comma = 55, Period = 56, AltLeft = 57, AltRight = 58, ShiftLeft = 59, ShiftRight = 60, Tab = 61, Space = 62,
        Enter = 66, Del = 67, Grave = 68, Minus = 69, Equals = 70, LeftBracket = 71, RightBracket = 72, Backslash = 73,
        Semicolon = 74, Apostrophe = 75, Slash = 76, At = 77, Plus = 81, Menu = 82, Escape = 111, CtrlLeft = 113, CtrlRight = 114,
        F1 = 131, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numpad0 = 144, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        NumpadDivide = 154, NumpadMultiply, NumpadSubtract, NumpadAdd, NumpadDot, NumpadComma, NumpadEnter, NumpadEquals
    }

    public class KeyEvent
    {
        // Punctuation keys of a US keyboard: (key, plain character, shifted character).
        static readonly (Keycode Key, char Plain, char Shifted)[] Symbols =
        {
            (Keycode.Num1, '1', '!'), (Keycode.Num2, '2', '@'), (Keycode.Num3, '3', '#'), (Keycode.Num4, '4', '$'),
            (Keycode.Num5, '5', '%'), (Keycode.Num6, '6', '^'), (Keycode.Num7, '7', '&'), (Keycode.Num8, '8', '*'),
            (Keycode.Num9, '9', '('), (Keycode.Num0, '0', ')'), (Keycode.Comma, ',', '<'), (Keycode.Period, '.', '>'),
            (Keycode.Grave, '`', '~'), (Keycode.Minus, '-', '_'), (Keycode.Equals, '=', '+'), (Keycode.LeftBracket, '[', '{'),
            (Keycode.RightBracket, ']', '}'), (Keycode.Backslash, '\\', '|'), (Keycode.Semicolon, ';', ':'),
            (Keycode.Apostrophe, '\'', '"'), (Keycode.Slash, '/', '?'), (Keycode.Space, ' ', ' '), (Keycode.Tab, '\t', '\t'),
            (Keycode.Enter, '\n', '\n'), (Keycode.NumpadEnter, '\n', '\n'), (Keycode.At, '@', '@'), (Keycode.Plus, '+', '+'),
            (Keycode.Star, '*', '*'), (Keycode.Pound, '#', '#'), (Keycode.NumpadDivide, '/', '/'),
            (Keycode.NumpadMultiply, '*', '*'), (Keycode.NumpadSubtract, '-', '-'), (Keycode.NumpadAdd, '+', '+'),
            (Keycode.NumpadDot, '.', '.'), (Keycode.NumpadComma, ',', ','), (Keycode.NumpadEquals, '=', '=')
        };

        public KeyEvent(KeyEventActions action, Keycode code)
            : this(Environment.TickCount64, Environment.TickCount64, action, code, 0, MetaKeyStates.None)
        {
        }

        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            KeyCode = code;
            RepeatCount = repeat;
            MetaState = metaState;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public MetaKeyStates MetaState { get; }

        public long DownTime { get; }

        public long EventTime { get; }

        public int RepeatCount { get; }

        public KeyEventFlags Flags { get; set; }

        public bool IsCanceled => (Flags & KeyEventFlags.Canceled) != 0;

        public bool IsShiftPressed => (MetaState & MetaKeyStates.ShiftOn) != 0;

        public int UnicodeChar => GetUnicodeChar(MetaState);

        public int GetUnicodeChar(MetaKeyStates metaState)
        {
            if ((metaState & (MetaKeyStates.CtrlOn | MetaKeyStates.AltOn)) != 0)
            {
                return 0;
            }
            var shift = (metaState & MetaKeyStates.ShiftOn) != 0;
            if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z)
            {
                var upper = shift ^ ((metaState & MetaKeyStates.CapsLockOn) != 0);
                return (upper ? 'A' : 'a') + (KeyCode - Keycode.A);
            }
            if (KeyCode >= Keycode.Numpad0 && KeyCode <= Keycode.Numpad9)
            {
                return '0' + (KeyCode - Keycode.Numpad0);
            }
            foreach (var symbol in Symbols)
            {
                if (symbol.Key == KeyCode)
                {
                    return shift ? symbol.Shifted : symbol.Plain;
                }
            }
            return 0;
        }

        /// <summary>
        /// The key events a keyboard-wedge scanner sends for the text (Shift held for upper case and shifted symbols),
        /// followed by Enter. GS (0x1D) goes as Ctrl+], as wedges send it.
        /// </summary>
        public static IList<KeyEvent> ForText(string text)
        {
            var events = new List<KeyEvent>();
            foreach (var ch in text + "\n")
            {
                var (key, meta) = Find(ch);
                var modifier = meta == MetaKeyStates.CtrlOn ? Keycode.CtrlLeft : Keycode.ShiftLeft;
                if (meta != MetaKeyStates.None)
                {
                    events.Add(Stroke(KeyEventActions.Down, modifier, meta));
                }
                events.Add(Stroke(KeyEventActions.Down, key, meta));
                events.Add(Stroke(KeyEventActions.Up, key, meta));
                if (meta != MetaKeyStates.None)
                {
                    events.Add(Stroke(KeyEventActions.Up, modifier, MetaKeyStates.None));
                }
            }
            return events;
        }

        static KeyEvent Stroke(KeyEventActions action, Keycode key, MetaKeyStates meta)
        {
            var now = Environment.TickCount64;
            return new KeyEvent(now, now, action, key, 0, meta);
        }

        static (Keycode, MetaKeyStates) Find(char ch)
        {
            const MetaKeyStates shift = MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn;
            if (ch == '\u001D')
            {
                return (Keycode.RightBracket, MetaKeyStates.CtrlOn);
            }
            if (ch >= 'a' && ch <= 'z')
            {
                return (Keycode.A + (ch - 'a'), MetaKeyStates.None);
            }
            if (ch >= 'A' && ch <= 'Z')
            {
                return (Keycode.A + (ch - 'A'), shift);
            }
            foreach (var symbol in Symbols)
            {
                if (symbol.Plain == ch)
                {
                    return (symbol.Key, MetaKeyStates.None);
                }
                if (symbol.Shifted == ch)
                {
                    return (symbol.Key, shift);
                }
            }
            throw new ArgumentException($"No key on a US keyboard types U+{(int)ch:X4}.", nameof(ch));
        }
    }

    public class Window
    {
        public Drawable BackgroundDrawable { get; private set; }

        public virtual void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
    }
}
