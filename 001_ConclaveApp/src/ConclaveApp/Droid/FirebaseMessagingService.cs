/*
 * Routes each incoming Firebase message on Android: it reads GroupId and JsonMainBody from the
 * data payload and handles the message here only when ChatNotificationValidator returns false for
 * them.
 */
using Android.App;
using ConclaveApp.Helpers;
using Firebase.Messaging;
using Plugin.FirebasePushNotification;

namespace ConclaveApp.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    class FirebaseMessagingService : PNFirebaseMessagingService
    {

        public override void OnMessageReceived(RemoteMessage message)
        {
            var notification = message.GetNotification();
            var groupId = GeneralMethods.GetValue(message.Data, "GroupId");
            var jsonMainBody = GeneralMethods.GetValue(message.Data, "JsonMainBody");
            if(!GeneralMethods.ChatNotificationValidator(groupId,jsonMainBody))
            {
                     // Messages with a notification part go through the plugin's own base
                     // handling, while data-only messages go to NotificationHandler instead.
                     if (notification != null)
                      {
                      base.OnMessageReceived(message);
                      }
                        else
                      {
                    NotificationHandler.NotificationReceived(message.Data);
                        }
            }
           
        }

    }
}
