/*
 * Shows a startup screen that downloads assets, waits for an app initialisation task started in
 * the constructor, and then opens either a notification target or the landing page. Download
 * progress and errors are written to Status, and the indicator and retry button are toggled to
 * match. A failed startup is retried automatically twice with growing delays, then stops and shows
 * a retry button that restarts the whole cycle.
 */
using ConclaveApp.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using static ConclaveApp.Helpers.GeneralMethods;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreenPage : ContentPage
    {

        private string _status;
        /// <summary>
        /// The setter raises a change notification so anything bound to Status updates, including
        /// messages from the progress callback.
        /// </summary>
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        Task AppInitTask;
        readonly System.Collections.Generic.IDictionary<string, string> _notificationParameters;

        public SplashScreenPage(System.Collections.Generic.IDictionary<string, string> notificationParameters)
        {
            InitializeComponent();
            _notificationParameters = notificationParameters;
            // Starting initialisation here lets it run during the asset download; StartUpTaskAsync
            // awaits it only after the download finishes.
            AppInitTask = GetAppInitTask();
        }

        protected override async void OnAppearing()
        {
            await StartUpTaskAsync().ConfigureAwait(false);
        }

        private void SetRetryButton(string errorMessage)
        {
            Status = errorMessage;
            RetryButton.IsVisible = true;
            Indicator.IsRunning = false;
        }

        /// <summary>
        /// The retry argument counts attempts, starting at 1.
        /// </summary>
        private async Task StartUpTaskAsync(int retry = 1)
        {
            Status = "Checking any changes in assets....";
            Indicator.IsRunning = true;
            var progress = new Progress<string>();
            progress.ProgressChanged += (_, e) =>
            {
                Status = e;
            };
            try
            {
                await DownloadAssetAsync(progress);
                await AppInitTask;
                // With a null dictionary, ?.Count gives null, null > 0 is false, and the landing
                // page opens.
                if (_notificationParameters?.Count > 0)
                {
                    NotificationHandler.SetPageForNotificationWhenAppIsClosed(_notificationParameters);
                }
                else
                {
                    await DrawerPage.SetMainPageAsLandingPage();
                }
            }
            catch (Exception ex)
            {
                // Attempt 1 fails, then a 250 ms wait and attempt 2; that fails, then a 500 ms
                // wait and attempt 3; if that fails, retry is 3 and the button appears.
                if (retry < 3)
                {
                    await Task.Delay(250 * retry);
                    // A retry runs auto-login and the styles again rather than re-awaiting the first run.
                    AppInitTask = GetAppInitTask();
                    await StartUpTaskAsync(++retry);
                }
                else
                {
                    // The generic error is shown when connected, and the no-network message
                    // otherwise.
                    var error = InternetConnectivity.IsNetworkConnected ? CommonUtilities.CommonData.commonData.CustomError : CommonUtilities.CommonData.commonData.NoNetworkMessage;
                    SetRetryButton(error);
                    AppCenterMethods.TrackError(ex);
                }
            }
        }

        private async void RetryButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                RetryButton.IsVisible = false;
                // A new init task and the default retry of 1 give the button a full three-attempt
                // cycle.
                AppInitTask = GetAppInitTask();
                await StartUpTaskAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
