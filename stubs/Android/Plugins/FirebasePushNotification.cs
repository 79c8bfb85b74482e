// Stand-in for Plugin.FirebasePushNotification's Android half: the manager's settings, the token
// Firebase hands out after Initialize (OnTokenRefresh), the tapped notification's intent handed to
// the plugin (OnNotificationOpened), and the messaging service base that "shows" a notification
// payload (printed, kept for the host's `open`) and raises OnNotificationReceived.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Messaging;

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";

        public static string DefaultNotificationChannelName { get; set; } = "General";

        public static int IconResource { get; set; }

        public static Android.Graphics.Color Color { get; set; }

        public static ActivityFlags NotificationActivityFlags { get; set; }

        /// <summary>
        /// Notifications shown in the status bar, oldest first.
        /// </summary>
        public static List<ShownNotification> Shown { get; } = new List<ShownNotification>();

        /// <summary>
        /// Firebase answers with a token a moment later, on a worker thread.
        /// </summary>
        public static void Initialize(Context context, bool resetToken, bool createDefaultChannel = true, bool autoRegistration = true)
        {
            var token = "fcm-" + Guid.NewGuid().ToString("N");
            MainLoop.Context.OperationStarted();
            Task.Delay(300).ContinueWith(t =>
            {
                FirebasePushNotificationImplementation.RaiseTokenRefresh(token);
                MainLoop.Context.OperationCompleted();
            });
        }

        /// <summary>
        /// An intent with extras (a tapped notification's data) raises OnNotificationOpened.
        /// </summary>
        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            var extras = intent?.Extras;
            if (extras == null)
                return;
            FirebasePushNotificationImplementation.RaiseNotificationOpened(extras.KeySet().ToDictionary(k => k, k => extras.Get(k)));
        }

        internal static void Show(string title, string body, IDictionary<string, string> data)
        {
            lock (Shown)
                Shown.Add(new ShownNotification(title, body, data));
            Console.WriteLine("[notification] " + title + ": " + body);
        }
    }

    public class ShownNotification
    {
        public ShownNotification(string title, string body, IDictionary<string, string> data)
        {
            Title = title;
            Body = body;
            Data = new Dictionary<string, string>(data);
        }

        public string Title { get; }

        public string Body { get; }

        public IDictionary<string, string> Data { get; }
    }

    public class PNFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            var data = message.Data.ToDictionary(p => p.Key, p => (object)p.Value);
            var notification = message.GetNotification();
            if (notification != null)
            {
                data["title"] = notification.Title;
                data["body"] = notification.Body;
                FirebasePushNotificationManager.Show(notification.Title, notification.Body, message.Data);
            }
            FirebasePushNotificationImplementation.RaiseNotificationReceived(data);
        }
    }
}
