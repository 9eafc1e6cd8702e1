// Stand-in for Xamarin.Forms.Platform.Android's Forms and Xamarin.Forms.Visual.Material's FormsMaterial: installs the
// phone's platform services so the real Xamarin.Forms runs without renderers.
using System;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        internal static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity);
            Device.SetIdiom(activity.Resources.Configuration.SmallestScreenWidthDp >= 600 ? TargetIdiom.Tablet : TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            PhoneScreen.SubscribeToDialogs();
        }
    }

    public static class FormsMaterial
    {
        // Nothing is drawn by the stand-in phone, so the Material visual needs no renderers.
        public static void Init(global::Android.Content.Context context, global::Android.OS.Bundle bundle)
        {
        }
    }
}
