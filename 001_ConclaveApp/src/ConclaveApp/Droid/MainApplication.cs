using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using ConclaveApp.Helpers;
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace ConclaveApp.Droid
{
    //You can specify additional application information in this attribute
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {

        }

        public override void OnCreate()
        {
            base.OnCreate();
            //Initializing the Context because of NETStandard libraries
            CrossCurrentActivity.Current.Init(this);
            // Notification channels exist only from Android 8.0 (API 26), so the channel id and
            // name are set only there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Change for your default notification channel id here
                FirebasePushNotificationManager.DefaultNotificationChannelId = "FirebasePushNotificationChannel";

                // Change for your default notification channel name here
                
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }

            //Handle notification when app is closed here
            FirebasePushNotificationManager.IconResource = Resource.Drawable.notificationBell;
            // Accent color for notifications shown by the plugin, converted from a Forms color to
            // an Android color.
            FirebasePushNotificationManager.Color = Xamarin.Forms.Color.FromHex("#0080ff").ToAndroid();
            // With SingleTop, a notification tap reuses the activity already on top instead of
            // stacking a new one.
            FirebasePushNotificationManager.NotificationActivityFlags = ActivityFlags.SingleTop;
            FirebasePushNotificationManager.Initialize(this, false, true, false);
        }

       
    }
}
