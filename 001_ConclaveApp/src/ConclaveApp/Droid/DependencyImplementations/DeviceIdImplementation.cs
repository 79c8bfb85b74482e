/*
 * Returns the Android secure-settings ID of this device, read through the application context's
 * content resolver, as the IDeviceId that DependencyService resolves.
 */
using Android.Provider;
using ConclaveApp.Droid.DependencyImplementations;
using ElraLix.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(DeviceIdImplementation))]
namespace ConclaveApp.Droid.DependencyImplementations
{
    public class DeviceIdImplementation : IDeviceId
    {
        public string GetDeviceId()
        {
            return Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
