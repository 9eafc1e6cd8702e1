// Stand-in for Mono.Android's Android.Content.PM enums: configuration changes and permission results.
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }

    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}
