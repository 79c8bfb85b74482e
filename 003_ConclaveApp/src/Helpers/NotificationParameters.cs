/*
 * Holds a notification's Id, Type, GroupId and Title, read from its data as text.
 */
using System;

namespace ConclaveApp.Helpers
{
    public class NotificationParameters
    {
        public string Id, Type, GroupId, Title;

        public NotificationParameters()
        {
        }
    }
}
