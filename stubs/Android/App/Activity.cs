// Stand-in for Android.App.Activity and the activity stack Android keeps for one app: starting an
// activity creates it (or hands a running SingleTask one the new intent), pauses the one below and
// resumes the new one; finishing the last activity ends the app.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Activity : Context
    {
        static readonly List<Activity> Activities = new List<Activity>();
        static int pendingLaunches;
        bool resumed;

        /// <summary>
        /// The activity on top (the one the user sees), or null.
        /// </summary>
        public static Activity Current => Activities.LastOrDefault();

        /// <summary>
        /// Raised when the app's last activity finished: the app is closed.
        /// </summary>
        public static event EventHandler AllFinished;

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void Finish()
        {
            IsFinishing = true;
            MainLoop.Post(() => Remove(this));
        }

        /// <summary>
        /// The user removed the app from the recent apps: every activity finishes.
        /// </summary>
        public static void FinishAll()
        {
            foreach (var activity in Activities.ToList())
                activity.Finish();
        }

        // Called by the system (the host): the activity leaves or returns to the foreground.
        public void PerformPause()
        {
            if (resumed)
            {
                resumed = false;
                OnPause();
            }
        }

        public void PerformResume()
        {
            if (!resumed && !IsFinishing)
            {
                resumed = true;
                OnResume();
            }
        }

        internal static void Launch(Intent intent)
        {
            System.Threading.Interlocked.Increment(ref pendingLaunches);
            MainLoop.Post(() =>
            {
                System.Threading.Interlocked.Decrement(ref pendingLaunches);
                Open(intent);
            });
        }

        static void Open(Intent intent)
        {
            var type = intent.ComponentType;
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var top = Current;
            var existing = Activities.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            var singleTop = attribute?.LaunchMode == LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop);
            var reuse = existing != null && (attribute?.LaunchMode >= LaunchMode.SingleTask || (existing == top && singleTop));
            top?.PerformPause();
            if (reuse)
            {
                // SingleTask: the activities above the running one are closed.
                foreach (var above in Activities.Skip(Activities.IndexOf(existing) + 1).ToList())
                    Remove(above, false);
                existing.OnNewIntent(intent);
                existing.PerformResume();
            }
            else
            {
                var activity = (Activity)Activator.CreateInstance(type, true);
                activity.Intent = intent;
                Activities.Add(activity);
                activity.OnCreate(null);
                activity.PerformResume();
            }
            if (top != null && top != Current && top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                top.Finish();
        }

        static void Remove(Activity activity, bool resumeBelow = true)
        {
            if (!Activities.Contains(activity))
                return;
            var wasTop = activity == Current;
            activity.PerformPause();
            Activities.Remove(activity);
            activity.OnDestroy();
            if (Activities.Count == 0 && pendingLaunches == 0)
                AllFinished?.Invoke(null, EventArgs.Empty);
            else if (wasTop && resumeBelow)
                Current?.PerformResume();
        }
    }
}
