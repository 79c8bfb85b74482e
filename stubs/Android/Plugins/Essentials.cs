// Stand-in for Xamarin.Essentials' Android entry point: Init only (the Essentials stand-in works
// without an activity).
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}
