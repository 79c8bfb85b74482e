// Stand-in for the cross-platform half of Plugin.FirebasePushNotification (not served here): the token,
// the notification events and the topic list. The Android stand-in's FirebasePushNotificationManager
// raises the events through the public Raise* methods.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public interface IFirebasePushNotification
    {
        string Token { get; }
        IReadOnlyCollection<string> SubscribedTopics { get; }
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        void Subscribe(string topic);
        void Unsubscribe(string topic);
        void ClearAllNotifications();
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current => FirebasePushNotificationImplementation.Instance;
    }

    public class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        public static FirebasePushNotificationImplementation Instance { get; } = new FirebasePushNotificationImplementation();

        readonly HashSet<string> topics = new HashSet<string>();

        public string Token { get; private set; }

        public IReadOnlyCollection<string> SubscribedTopics
        {
            get
            {
                lock (topics)
                    return new List<string>(topics);
            }
        }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        /// <summary>
        /// The topic is only kept in memory and logged, unlike the plugin, which subscribes the
        /// device to the topic with Firebase Cloud Messaging.
        /// </summary>
        public void Subscribe(string topic)
        {
            lock (topics)
                topics.Add(topic);
            Console.WriteLine("[push] subscribe " + topic);
        }

        public void Unsubscribe(string topic)
        {
            lock (topics)
                topics.Remove(topic);
            Console.WriteLine("[push] unsubscribe " + topic);
        }

        /// <summary>
        /// Only a console line; no shown notification is removed, unlike the plugin, which clears
        /// the app's notifications from the system tray.
        /// </summary>
        public void ClearAllNotifications()
        {
            Console.WriteLine("[push] clear notifications");
        }

        // Called by the Android stand-in when Firebase hands out a (new) token.
        public static void RaiseTokenRefresh(string token)
        {
            Instance.Token = token;
            Instance.OnTokenRefresh?.Invoke(Instance, new FirebasePushNotificationTokenEventArgs(token));
        }

        // Called by the Android stand-in when a push message arrives.
        public static void RaiseNotificationReceived(IDictionary<string, object> data)
        {
            Instance.OnNotificationReceived?.Invoke(Instance, new FirebasePushNotificationDataEventArgs(data));
        }

        // Called by the Android stand-in when the user taps a notification.
        public static void RaiseNotificationOpened(IDictionary<string, object> data)
        {
            Instance.OnNotificationOpened?.Invoke(Instance, new FirebasePushNotificationResponseEventArgs(data));
        }
    }
}
