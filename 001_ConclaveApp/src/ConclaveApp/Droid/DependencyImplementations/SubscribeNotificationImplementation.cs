/*
 * Subscribes the device to a Firebase push topic, or unsubscribes it when isSubscribe is false,
 * behind the ISubscribeNotification interface that DependencyService resolves.
 */
using ConclaveApp.Droid.DependencyImplementations;
using ConclaveApp.Interfaces;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;

[assembly: Dependency(typeof(SubscribeNotificationImplementation))]
namespace ConclaveApp.Droid.DependencyImplementations
{
    /// <summary>
    /// Subscribes to or unsubscribes from a Firebase topic.
    /// </summary>
    public class SubscribeNotificationImplementation : ISubscribeNotification
    {
        public void ManageSubscribe(string topic, bool isSubscribe)
        {
            // Undoing a subscription needs the same topic string that was subscribed.
            if (isSubscribe)
                CrossFirebasePushNotification.Current.Subscribe(topic);
            else
                CrossFirebasePushNotification.Current.Unsubscribe(topic);
        }
    }
}
