/*
 * Builds one template per message kind for each selector instance. The IsGroup flag decides at
 * construction which received cells are used, so a selector serves conversations of only one kind.
 * OnSelectTemplate maps each item's GetMsgType to one of these templates.
 */
using ConclaveApp.Chat.Models;
using ConclaveApp.Chat.Views.CustomCells;
using Xamarin.Forms;

namespace ConclaveApp.Chat.Views
{
    /// <summary>
    /// Picks the bubble for a message by its kind; received bubbles in a group show the sender.
    /// </summary>
    public class MessageTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate SendMessage = new DataTemplate(typeof(SendMessageCell));
        readonly DataTemplate SendMedia = new DataTemplate(typeof(SendMediaViewCell));
        readonly DataTemplate SendDocument = new DataTemplate(typeof(SendDocumentViewCell));
        /// <summary>
        /// The received templates depend on IsGroup, so they are set in the constructor rather than
        /// inline.
        /// </summary>
        readonly DataTemplate ReceivedMessage;
        readonly DataTemplate ReceivedMedia;
        readonly DataTemplate ReceivedDocument;
        readonly DataTemplate Notice = new DataTemplate(typeof(TimeNotationCell));

        public MessageTemplateSelector(bool IsGroup)
        {
            ReceivedMessage = new DataTemplate(IsGroup ? typeof(ReceivedGroupMessageCell) : typeof(ReceivedMessageCell));
            ReceivedMedia = new DataTemplate(IsGroup ? typeof(ReceivedGroupMediaViewCell) : typeof(ReceivedMediaViewCell));
            ReceivedDocument = new DataTemplate(IsGroup ? typeof(ReceivedGroupDocumentViewCell) : typeof(ReceivedDocumentViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // An item that is not a ChatDetail gives null here and falls to the default case.
            switch ((item as ChatDetail)?.GetMsgType)
            {
                case ChatDetail.MsgType.Send:
                    return SendMessage;
                case ChatDetail.MsgType.SendMedia:
                    return SendMedia;
                case ChatDetail.MsgType.SendAttachment:
                    return SendDocument;
                case ChatDetail.MsgType.Receive:
                    return ReceivedMessage;
                case ChatDetail.MsgType.ReceiveMedia:
                    return ReceivedMedia;
                case ChatDetail.MsgType.ReceivceAttachment:
                    return ReceivedDocument;
                // Any other kind, and any null, gets the centred notice cell.
                default:
                    return Notice;
            }
        }
    }
}
