// Stand-in for Mono.Android's Android.Content.PM enums: configuration changes and permission results.
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        UiMode = 0x200,
        ScreenSize = 0x400
    }

    /// <summary>The phone grants every permission the app asks for (see Activity.RequestPermissions).</summary>
    public enum Permission
    {
        Granted = 0
    }
}
