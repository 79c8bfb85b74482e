using Android.App;
using Android.Content;
using Android.OS;

namespace ConclaveApp.Droid
{
    /// <summary>
    /// The launcher. It keeps its intent (a tapped notification's data arrives in its extras) for
    /// MainActivity, starts MainActivity and closes; NoHistory keeps it off the back stack.
    /// </summary>
    [Activity(Label = "India – Africa Conclave", Icon = "@mipmap/icon", Theme = "@style/SplashTheme", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        public static Intent intent;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            intent = Intent;
            StartActivity(new Intent(this, typeof(MainActivity)));
            Finish();
        }
    }
}
