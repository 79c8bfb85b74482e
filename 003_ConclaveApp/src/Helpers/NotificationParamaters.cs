using System;

namespace ConclaveApp.Helpers
{
    public class NotificationParamaters
    {
        public string Id, Type, GroupId, Title;

        public NotificationParamaters()
        {
        }
    }
}
