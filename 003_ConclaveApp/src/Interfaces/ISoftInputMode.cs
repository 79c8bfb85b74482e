/*
 * Platform service with one call that starts a soft input mode.
 */
namespace ConclaveApp.Interfaces
{
    public interface ISoftInputMode
    {
        void StartSoftInputMode();
    }
}
