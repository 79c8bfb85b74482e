/*
 * Platform service that switches the screen orientation to landscape or portrait.
 */
namespace ConclaveApp.Interfaces
{
    public interface IOrientationService
    {
        void Landscape();
        void Portrait();
    }
}
