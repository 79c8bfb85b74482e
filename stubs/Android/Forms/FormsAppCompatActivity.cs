// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a
// Forms Application. The app starts when the activity first resumes, sleeps on pause, resumes on
// resume; back goes to the shown page, and finishes the activity when nothing handles it.
using global::Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool started;
        bool paused;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
            Platform.Attach(application);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (application == null)
                return;
            if (!started)
            {
                started = true;
                application.SendStart();
                ((IPageController)application.MainPage)?.SendAppearing();
            }
            else if (paused)
            {
                paused = false;
                application.SendResume();
            }
        }

        protected override void OnPause()
        {
            if (application != null && started)
            {
                paused = true;
                application.SendSleep();
            }
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            if (!Platform.SendBackButtonPressed())
                base.OnBackPressed();
        }
    }
}
