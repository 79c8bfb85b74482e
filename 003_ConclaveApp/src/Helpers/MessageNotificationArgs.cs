using ConclaveApp.Chat.Models;

namespace ConclaveApp.Helpers
{
    /// <summary>
    /// Sent with MessagingCenter "MessageReceived" when a chat message arrives for an open chat.
    /// </summary>
    public class MessageNotificationArgs
    {
        public ChatDetail Message { get; set; }
        public string ContactID { get; set; }
    }
}
