// Stand-in for Android's main looper: one dedicated UI thread that runs posted work in order, with its own SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.App
{
    internal sealed class UiThread : SynchronizationContext
    {
        public static readonly UiThread Instance = new UiThread();

        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        int _busy;

        UiThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>True when nothing is queued or running on the UI thread.</summary>
        public bool IsIdle => Volatile.Read(ref _busy) == 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _busy);
            _queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
            error?.Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the action on the UI thread and waits for it; exceptions reach the caller.</summary>
        public void Run(Action action) => Send(_ => action(), null);

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // An unhandled exception on Android's main thread ends the app; here it is reported and the loop goes on.
                    Console.Error.WriteLine("Unhandled exception on the UI thread: " + e);
                    Xamarin.Forms.Platform.Android.PhoneScreen.Crashed(e);
                }
                finally
                {
                    Interlocked.Decrement(ref _busy);
                }
            }
        }
    }
}
