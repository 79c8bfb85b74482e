// Stand-in for Xamarin.Essentials DeviceInfo and DeviceDisplay: facts of this machine, reported as the
// Android phone it stands in for; the display density is 1.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public enum DeviceType
    {
        Physical
    }

    public enum DevicePlatform
    {
        Android
    }

    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;
        public static string Model => Dmi("product_name");
        public static string Manufacturer => Dmi("sys_vendor");
        public static string VersionString => Environment.OSVersion.Version.ToString();
        public static DeviceType DeviceType => DeviceType.Physical;
        public static DevicePlatform Platform => DevicePlatform.Android;

        // Hardware names as the Linux kernel reports them; "Unknown" elsewhere.
        static string Dmi(string entry)
        {
            try
            {
                return File.ReadAllText(Path.Combine("/sys/class/dmi/id", entry)).Trim();
            }
            catch (Exception)
            {
                return "Unknown";
            }
        }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double density)
        {
            Density = density;
        }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1);
    }
}
