// Stand-in for Plugin.Permissions' Android half: the activity hands it permission results, which it
// reports and keeps in the plugin as the person's answers.
using System;
using System.Collections.Generic;
using Plugin.Permissions.Abstractions;
using AndroidPermission = Android.Content.PM.Permission;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        /// <summary>
        /// The request code the plugin asks Android with.
        /// </summary>
        public const int RequestCode = 25;

        // The Android permissions behind the plugin's.
        static readonly Dictionary<string, Permission> Names = new Dictionary<string, Permission>
        {
            ["android.permission.CAMERA"] = Permission.Camera,
            ["android.permission.READ_EXTERNAL_STORAGE"] = Permission.Storage,
            ["android.permission.WRITE_EXTERNAL_STORAGE"] = Permission.Storage
        };

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
            if (requestCode != RequestCode)
                return;
            for (var i = 0; i < permissions.Length && i < grantResults.Length; i++)
            {
                Console.WriteLine("[permissions] " + permissions[i] + ": " + grantResults[i]);
                if (Names.TryGetValue(permissions[i], out var permission))
                    CrossPermissions.Current.SetAnswer(permission, grantResults[i] == AndroidPermission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);
            }
        }
    }
}
