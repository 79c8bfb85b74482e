/*
 * Subscribes to or unsubscribes from a notification topic, as chosen by isSubscribe.
 */
namespace ConclaveApp.Interfaces
{
    public interface ISubscribeNotification
    {
        void ManageSubscribe(string topic, bool isSubscribe);
    }
}
