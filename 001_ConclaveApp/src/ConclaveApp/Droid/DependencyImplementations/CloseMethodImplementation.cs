/*
 * Closes the app on Android by finishing the current activity; nothing happens when no activity is
 * tracked.
 */
using ConclaveApp.Droid.DependencyImplementations;
using ConclaveApp.Interfaces;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(CloseMethodImplementation))]
namespace ConclaveApp.Droid.DependencyImplementations
{
    public class CloseMethodImplementation : ICloseMethod
    {
        public void CloseApp()
        {
            CrossCurrentActivity.Current.Activity?.Finish();
        }
    }
}
