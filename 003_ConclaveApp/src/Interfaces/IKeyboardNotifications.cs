/*
 * Reports the on-screen keyboard appearing through KeyboardShowing, between calls to
 * StartListening and StopListening.
 */
using System;

namespace ConclaveApp.Interfaces
{
    public interface IKeyboardNotifications
    {
        event EventHandler KeyboardShowing;
        void StartListening();
        void StopListening();
    }
}
