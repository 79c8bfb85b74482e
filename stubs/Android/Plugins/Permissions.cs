// Stand-in for Plugin.Permissions' Android half: the activity hands it permission results, which it
// reports (every permission is granted here, so no request waits for them).
using System;
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        /// <summary>
        /// The request code the plugin asks Android with.
        /// </summary>
        public const int RequestCode = 25;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode != RequestCode)
                return;
            for (var i = 0; i < permissions.Length && i < grantResults.Length; i++)
                Console.WriteLine("[permissions] " + permissions[i] + ": " + grantResults[i]);
        }
    }
}
