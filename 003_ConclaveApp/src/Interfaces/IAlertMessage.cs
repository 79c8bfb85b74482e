/*
 * Platform service that shows an alert with the given message text.
 */
namespace ConclaveApp.Interfaces
{
    public interface IAlertMessage
    {
        void ShowAlert(string _message);
    }
}
