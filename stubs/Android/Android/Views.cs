// Stand-in for Mono.Android's Android.Views: key events with a US key map, and the activity's window.
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
        ShiftOn = 0x1,
        ShiftLeftOn = 0x40,
        CtrlOn = 0x1000
    }

    // The keys the phone's keyboard wedge presses (see KeyEvent.ForText), Back, and the numpad's Enter that the app knows.
    public enum Keycode
    {
        Back = 4,
        Num0 = 7, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
        A = 29, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Comma = 55, Period = 56, ShiftLeft = 59, Tab = 61, Space = 62,
        Enter = 66, Grave = 68, Minus = 69, Equals = 70, LeftBracket = 71, RightBracket = 72, Backslash = 73,
        Semicolon = 74, Apostrophe = 75, Slash = 76, CtrlLeft = 113, NumpadEnter = 160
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
            (Keycode.Enter, '\n', '\n')
        };

        /// <summary>
        /// Android's KeyEvent has public constructors, but in this stub the constructor is private,
        /// so key events can only be made through ForText.
        /// </summary>
        KeyEvent(KeyEventActions action, Keycode code, MetaKeyStates metaState)
        {
            Action = action;
            KeyCode = code;
            MetaState = metaState;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public MetaKeyStates MetaState { get; }

        /// <summary>No key the phone sends is cancelled.</summary>
        public bool IsCanceled => false;

        public int GetUnicodeChar(MetaKeyStates metaState)
        {
            if ((metaState & MetaKeyStates.CtrlOn) != 0)
            {
                return 0;
            }
            var shift = (metaState & MetaKeyStates.ShiftOn) != 0;
            if (KeyCode >= Keycode.A && KeyCode <= Keycode.Z)
            {
                return (shift ? 'A' : 'a') + (KeyCode - Keycode.A);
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
                    events.Add(new KeyEvent(KeyEventActions.Down, modifier, meta));
                }
                events.Add(new KeyEvent(KeyEventActions.Down, key, meta));
                events.Add(new KeyEvent(KeyEventActions.Up, key, meta));
                if (meta != MetaKeyStates.None)
                {
                    events.Add(new KeyEvent(KeyEventActions.Up, modifier, MetaKeyStates.None));
                }
            }
            return events;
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
        /// <summary>The text screen draws no window background, so the drawable is not kept.</summary>
        public virtual void SetBackgroundDrawable(Drawable drawable)
        {
        }
    }
}
