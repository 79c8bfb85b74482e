// Stand-in for Plugin.CurrentActivity (Android): the application and the activity on top.
using Android.App;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Application Application { get; private set; }

        public Activity Activity => Activity.Current;

        public void Init(Application application)
        {
            Application = application;
        }
    }
}
