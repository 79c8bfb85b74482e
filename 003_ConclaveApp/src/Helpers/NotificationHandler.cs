using ConclaveApp.Views;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConclaveApp.Helpers
{
    /// <summary>
    /// Push notifications: registers the device's push token with the server, opens the page a
    /// notification points to (at start or while running) and tells the home page about opened
    /// and received notifications.
    /// </summary>
    public static class NotificationHandler
    {
        /// <summary>
        /// A notification was opened while the app ran (its data).
        /// </summary>
        public static event Action<IDictionary<string, string>> OnNotificationOpened;

        /// <summary>
        /// A data-only message arrived that no open page showed (its data).
        /// </summary>
        public static event Action<IDictionary<string, string>> OnNotificationReceived;

        static bool initialized;

        public static void Init()
        {
            if (initialized)
                return;
            initialized = true;

            var push = CrossFirebasePushNotification.Current;
            push.OnTokenRefresh += (s, e) => new GeneralAPIs().FirebaseTokenRegistration(e.Token);
            push.OnNotificationOpened += (s, e) =>
            {
                try
                {
                    var data = e.Data?.ToDictionary(x => x.Key, x => x.Value?.ToString()) ?? new Dictionary<string, string>();
                    OpenPage(data);
                    OnNotificationOpened?.Invoke(data);
                }
                catch (Exception ex)
                {
                    ex.TrackError();
                }
            };
            // A token handed out before this point is registered now.
            if (!string.IsNullOrEmpty(push.Token))
                new GeneralAPIs().FirebaseTokenRegistration(push.Token);
        }

        /// <summary>
        /// The app was started from a notification: opens the page it points to (the login page
        /// when nobody is logged in).
        /// </summary>
        public static void SetPageForNotificationWhenAppIsClosed(IDictionary<string, string> data)
        {
            OpenPage(data);
        }

        /// <summary>
        /// A data-only push message.
        /// </summary>
        public static void NotificationReceived(IDictionary<string, string> data)
        {
            OnNotificationReceived?.Invoke(data);
        }

        public static void ClearAllNotifications()
        {
            CrossFirebasePushNotification.Current.ClearAllNotifications();
        }

        static void OpenPage(IDictionary<string, string> data)
        {
            if (!LoginHelper.IsUserLoggedIn)
            {
                DrawerPage.SetMainPageAsLandingPage();
                return;
            }
            var parameters = new NotificationParameters
            {
                Id = data.GetValue("Id"),
                Type = data.GetValue("Type"),
                GroupId = data.GetValue("GroupId"),
                Title = data.GetValue("Title")
            };
            var (pageType, getPage) = GeneralMethods.NavigationConditions(parameters, parameters.Title);
            DrawerPage.SetDetailOrMainPage(pageType, getPage, true);
        }
    }
}
