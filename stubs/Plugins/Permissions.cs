// Stand-in for Plugin.Permissions (not served here): each permission has the person's last answer in
// the system's dialog, granted until the host says otherwise. The Android-typed PermissionsImplementation
// lives in the Android stand-in and hands those answers over.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsStandIn Current { get; } = new PermissionsStandIn();
    }

    public class PermissionsStandIn
    {
        readonly Dictionary<Permission, PermissionStatus> answers = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(Answer(permission));
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, Answer));
        }

        /// <summary>
        /// The person's answer in the system's permission dialog.
        /// </summary>
        public void SetAnswer(Permission permission, PermissionStatus status)
        {
            lock (answers)
                answers[permission] = status;
        }

        PermissionStatus Answer(Permission permission)
        {
            lock (answers)
                return answers.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;
        }

        public bool OpenAppSettings()
        {
            Console.WriteLine("[device] settings app");
            return true;
        }
    }
}
