// Stand-in for Mono.Android's Android.App.Application: the process-wide context and the UI thread's SynchronizationContext.
using System.Threading;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        static Application _context;

        public static Context Context => LazyInitializer.EnsureInitialized(ref _context, () => new Application());

        /// <summary>The main (UI) thread's context: posted work runs there, one item at a time, in order.</summary>
        public static SynchronizationContext SynchronizationContext => UiThread.Instance;

        public override Context ApplicationContext => this;
    }
}
