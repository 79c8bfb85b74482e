/*
 * Gathers device, app-version and network facts from Xamarin.Essentials into one DeviceInformation
 * object.
 */
using ConclaveApp.Models;
using System;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace ConclaveApp.Helpers
{
    public class DeviceDetailHelper
    {
        /// <summary>
        /// Returns null instead of throwing if any property read fails, so callers must handle a
        /// missing result.
        /// </summary>
        public DeviceInformation DeviceDetail()
        {
            try
            {
                // Id is null when the IDeviceId lookup yields null; ConnectvitiyType and
                // NetworkAccess both hold Connectivity.NetworkAccess, and HostName comes from Dns
                // rather than Essentials.
                return new DeviceInformation()
                {
                    Id = DependencyService.Get<ElraLix.Interfaces.IDeviceId>()?.GetDeviceId(),
                    DeviceName = DeviceInfo.Name.ToString(),
                    Model = DeviceInfo.Model.ToString(),
                    DeviceType = DeviceInfo.DeviceType.ToString(),
                    Manufacture = DeviceInfo.Manufacturer,
                    Platform = DeviceInfo.Platform.ToString(),
                    Version = DeviceInfo.VersionString,
                    CurrentAppVersion = VersionTracking.CurrentVersion,
                    PreviousVersion = VersionTracking.PreviousVersion,
                    FirstInstalledVersion = VersionTracking.FirstInstalledVersion,
                    ConnectvitiyType = Connectivity.NetworkAccess.ToString(),
                    NetworkAccess = Connectivity.NetworkAccess.ToString(),
                    HostName = Dns.GetHostName(),
                    AppBuild = VersionTracking.CurrentBuild
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
