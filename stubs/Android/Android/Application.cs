// Stand-in for Mono.Android's Android.App.Application: the process-wide context.
using System.Threading;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        static Application _context;

        public static Context Context => LazyInitializer.EnsureInitialized(ref _context, () => new Application());
    }
}
