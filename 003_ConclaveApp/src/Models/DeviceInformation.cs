/*
 * A plain set of text properties with no logic, one for each device or app fact: id, names and
 * model, platform and OS version, the current, previous and first installed app versions,
 * connection type, network access, host name and build.
 */
namespace ConclaveApp.Models
{
    /// <summary>
    /// Device facts sent to the server after login (InsertDeviceDetails).
    /// </summary>
    public class DeviceInformation
    {
        public string Id { get; set; }
        public string DeviceName { get; set; }
        public string Model { get; set; }
        public string DeviceType { get; set; }
        public string Manufacture { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public string CurrentAppVersion { get; set; }
        public string PreviousVersion { get; set; }
        public string FirstInstalledVersion { get; set; }
        public string ConnectvitiyType { get; set; }
        public string NetworkAccess { get; set; }
        public string HostName { get; set; }
        public string AppBuild { get; set; }
    }
}
