// Stand-in for Rg.Plugins.Popup's Android entry point: Init, and the back key going to the top
// popup before the activity's own back handling.
using System;
using Android.Content;
using Android.OS;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context, Bundle bundle)
        {
        }

        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            if (PopupNavigation.SendBackPressed())
                return true;
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
