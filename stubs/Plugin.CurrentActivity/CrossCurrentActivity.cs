// Stand-in for the Plugin.CurrentActivity package: Init, which MainActivity calls; nothing in the app asks for the activity later.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public void Init(Activity activity, Bundle bundle)
            {
            }
        }
    }
}
