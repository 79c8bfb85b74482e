/*
 * Hosts the Xamarin.Forms app as a single-task, portrait-only activity. OnCreate sets the layouts,
 * initialises Forms and the plugins through Init, then builds App from the launch intent's extras.
 * When the activity's own intent has no extras, it uses the intent kept on SplashActivity. Init
 * creates the download-complete receiver, OnResume registers it again and OnPause unregisters it.
 */
using System;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using Refractored.XamForms.PullToRefresh.Droid;
using Xamarin.Forms.Platform.Android;
using PermissionsImplementation = Plugin.Permissions.PermissionsImplementation;
using Rg.Plugins.Popup;
using ConclaveApp.Helpers;
using ConclaveApp.Droid.DependencyImplementations;
using Xamarin.Forms;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Config;
using FFImageLoading;
using FFImageLoading.Forms;

namespace ConclaveApp.Droid
{
    [Activity(Label = "India – Africa Conclave", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class MainActivity : FormsAppCompatActivity
    {
        MyDownloadReceiver receiver;
        

        protected override  void OnCreate(Bundle savedInstanceState)
        {
            // These are set before base.OnCreate so the Forms activity picks up the tab bar and
            // toolbar layouts.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Init(savedInstanceState);

            PullToRefreshLayoutRenderer.Init();

            App app = null;
            try
            {
                // An intent without extras is swapped for the one SplashActivity stored; that may
                // be null too, which leads to App(null) below.
                Intent = this.Intent?.Extras == null ? SplashActivity.intent : Intent;
                if (this.Intent?.Extras != null)
                {
                    var bundle = Intent.Extras;

                    // Every extra becomes a string; a null value stays null.
                    app = new App(bundle.KeySet().ToDictionary(key => key, key => bundle.Get(key)?.ToString()));
                }
                else
                {
                    app = new App(null);
                }
            }
            finally
            {
                try
                {

                    // Because this sits in finally, LoadApplication still runs when building App
                    // from the extras throws, with app still null and replaced by App(null).
                    LoadApplication(app ?? new App(null));


                }
                catch (Exception ex)
                {
                    ex.TrackError();
                }
                // The stored splash intent is cleared so a later start does not reuse its extras.
                SplashActivity.intent = null;
            }

        }

      

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Same fallback as OnCreate: an intent without extras is replaced by the one
            // SplashActivity kept.
            intent = (intent?.Extras == null ? SplashActivity.intent : intent);
            FirebasePushNotificationManager.ProcessIntent(this, intent, true);
        }

        /// <summary>
        /// Runs from OnCreate after Forms.Init. It passes the launch intent to the
        /// push-notification manager and creates and registers the download receiver.
        /// </summary>
        private void Init(Bundle bundle)
        {

            CachedImageRenderer.Init(true);
            var Configuration = new Configuration()
            {
                VerboseLogging = false,
                VerbosePerformanceLogging = false,
                VerboseMemoryCacheLogging = false,
                VerboseLoadingCancelledLogging = false
            };

            

            Popup.Init(this, bundle);
            ImageService.Instance.Initialize(Configuration);
            FirebasePushNotificationManager.ProcessIntent(this,this.Intent, true);

            Xamarin.Essentials.Platform.Init(this, bundle);
            
            
            receiver = new MyDownloadReceiver();
            RegisterReceiver(receiver, new IntentFilter(DownloadManager.ActionDownloadComplete));

        }

        protected override void OnResume()
        {
            base.OnResume();
            if (receiver != null)
                RegisterReceiver(receiver, new IntentFilter(DownloadManager.ActionDownloadComplete));
        }

        protected override void OnPause()
        {
            // UnregisterReceiver throws if the receiver is not registered; the exception is
            // ignored so base.OnPause always runs.
            try
            {
                if (receiver != null)
                    UnregisterReceiver(receiver);
            }
            catch (Exception e)
            {
            }

            finally
            {
                base.OnPause();
            }
        }


        public override void OnBackPressed()
        {
            // Popup receives the back press first and calls base.OnBackPressed only if no popup
            // handles it.
            Popup.SendBackPressed(base.OnBackPressed);
        }


    }
}
