using ConclaveApp.Helpers;
using ConclaveApp.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Raised with true when the app comes back to the foreground and false when it goes to
        /// the background.
        /// </summary>
        public static event EventHandler<bool> OnResumeChanged;

        /// <summary>
        /// Page width, set once the first page is laid out (GeneralMethods.SetAppWidthWithProperty).
        /// </summary>
        public static double Width { get; set; }

        /// <param name="notificationData">The extras of the notification the app was started from, or null.</param>
        public App(IDictionary<string, string> notificationData)
        {
            InitializeComponent();

            NewClient.Init();
            AppCenterMethods.Init();
            GeneralMethods.Init();

            // After every login the device details go to the server and the chat wallpaper is
            // fetched once. Set before the splash starts the auto-login, so that login
            // (and GeneralAPIs' topic subscription on login) is not missed.
            GeneralAPIs.FunctionToCallWhenUserLoggedIn(() => Task.Run(() =>
            {
                var generalAPIs = new GeneralAPIs();
                generalAPIs.InsertDeviceDetail();
                generalAPIs.GetDefaultImage();
            }));

            MainPage = new SplashScreenPage(notificationData);
            MainPage.SetAppWidthWithProperty();

            InternetConnectivity.Init();
            NotificationHandler.Init();

            new GeneralAPIs().SetDefaultFontSize();
        }

        protected override void OnResume()
        {
            base.OnResume();
            OnResumeChanged?.Invoke(this, true);
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            OnResumeChanged?.Invoke(this, false);
        }
    }
}
