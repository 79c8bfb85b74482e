// Stand-in for Xamarin.Firebase.Messaging: a push message (data, optional notification payload)
// and the service base class it is delivered to.
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification = null)
        {
            Data = data ?? new Dictionary<string, string>();
            this.notification = notification;
        }

        public IDictionary<string, string> Data { get; }

        /// <summary>
        /// Null for a data-only message.
        /// </summary>
        public Notification GetNotification()
        {
            return notification;
        }

        public class Notification
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }
}

namespace Android.App
{
    public class Service : Android.Content.Context
    {
    }
}
