// Stand-in for Mono.Android's Android.Content.Context: the phone's context, with broadcast registration and delivery.
using System.Collections.Generic;
using System.Linq;

namespace Android.Content
{
    /// <summary>
    /// Receivers are kept in one list shared by every context and are matched by action alone.
    /// </summary>
    public abstract class Context
    {
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public virtual Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

        public virtual Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instance;

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add((receiver, filter));
            }
            // Always returns null, where Android returns the matching sticky broadcast, if there
            // is one.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                Receivers.RemoveAll(r => r.Receiver == receiver);
            }
        }

        /// <summary>Delivers the intent asynchronously, on the UI thread, to every receiver whose filter has its action.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            Android.App.UiThread.Instance.Post(_ =>
            {
                List<BroadcastReceiver> targets;
                lock (Receivers)
                {
                    targets = Receivers.Where(r => r.Filter.HasAction(intent.Action)).Select(r => r.Receiver).ToList();
                }
                foreach (var receiver in targets)
                {
                    receiver.OnReceive(this, intent);
                }
            }, null);
        }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter
    {
        readonly List<string> _actions = new List<string>();

        public void AddAction(string action) => _actions.Add(action);

        internal bool HasAction(string action) => _actions.Contains(action);
    }
}
