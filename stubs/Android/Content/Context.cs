// Stand-in for Android.Content.Context: starts activities, keeps broadcast receivers, hands out
// system services. An intent without an activity class is a device action and is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public abstract class Context
    {
        public const string DownloadService = "download";

        class Registration
        {
            public BroadcastReceiver Receiver;
            public Context Context;
            public string Action;
        }

        static readonly List<Registration> Registrations = new List<Registration>();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual void StartActivity(Intent intent)
        {
            if (intent.ComponentType == null)
            {
                var target = intent.Data == null ? "" : intent.Data.IsFile ? intent.Data.Path : intent.Data.ToString();
                Console.WriteLine(("[device] open " + target + " " + intent.Type).TrimEnd());
                return;
            }
            Activity.Launch(intent);
        }

        /// <summary>
        /// A receiver registered twice for one action still gets each broadcast once.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Registrations)
            {
                foreach (var action in filter.Actions)
                {
                    if (!Registrations.Any(r => r.Receiver == receiver && r.Action == action))
                        Registrations.Add(new Registration { Receiver = receiver, Context = this, Action = action });
                }
            }
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Registrations)
            {
                // An unknown receiver raises ArgumentException here; Android raises
                // Java.Lang.IllegalArgumentException.
                if (Registrations.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new ArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>
        /// Delivers the intent on the main thread to every receiver registered for its action.
        /// </summary>
        internal static void Broadcast(Intent intent)
        {
            MainLoop.Post(() =>
            {
                List<Registration> targets;
                lock (Registrations)
                    targets = Registrations.Where(r => r.Action == intent.Action).ToList();
                foreach (var registration in targets)
                    registration.Receiver.OnReceive(registration.Context, intent);
            });
        }

        public object GetSystemService(string name)
        {
            // Any service name other than DownloadService gives null here, whereas Android returns
            // its other system services by their names.
            return name == DownloadService ? DownloadManager.Instance : null;
        }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter
    {
        public IntentFilter(string action)
        {
            Actions.Add(action);
        }

        public List<string> Actions { get; } = new List<string>();
    }
}
