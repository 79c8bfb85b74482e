/*
 * Platform service that returns an identifier string for the device.
 */
namespace ElraLix.Interfaces
{
    public interface IDeviceId
    {
        string GetDeviceId();
    }
}
