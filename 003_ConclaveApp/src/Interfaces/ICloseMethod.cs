/*
 * Platform service with a single call that closes the app.
 */
namespace ConclaveApp.Interfaces
{
    public  interface ICloseMethod
    {
        void CloseApp();
    }
}
