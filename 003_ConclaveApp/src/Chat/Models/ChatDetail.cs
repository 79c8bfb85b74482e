using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ConclaveApp.Chat.Models
{
    /// <summary>
    /// One message of a conversation, as the server sends it (GetChatDetailData, a chat push's
    /// JsonMainBody, the reply to InsertUpdateChatDetails) or as the page builds it for a send.
    /// </summary>
    public class ChatDetail : BaseModel
    {
        public enum MsgType
        {
            Send,
            Receive,
            SendMedia,
            ReceiveMedia,
            SendAttachment,
            ReceivceAttachment,
            TimeNotation
        }

        private string _MediaSourceLink;
        private ImageSource _MediaSourceActual;
        private string _LoadingImage;
        private bool _HideMedia;
        private string _AttachmentName;
        private string _AttachmentLink;
        private string _DocumentImage;
        private bool _IsBusy;
        private string _Time;

        [JsonIgnore]
        public int Index { get; set; }
        public int MessageID { get; set; }
        /// <summary>
        /// Send or Receive as seen by the current user; the media and document kinds follow from
        /// the fields (see GetMsgType).
        /// </summary>
        public MsgType MessageType { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Sender's name and colour in group chats.
        /// </summary>
        public string Name { get; set; }
        [JsonProperty("NameColor")]
        public string NameColorHex { get; set; }
        [JsonIgnore]
        public Color NameColor => string.IsNullOrEmpty(NameColorHex) ? Color.Black : Color.FromHex(NameColorHex);
        public string MediaName { get; set; }

        public string Time
        {
            get { return _Time; }
            set { _Time = value; OnPropertyChanged(nameof(Time)); }
        }

        public string MediaSourceLink
        {
            get { return _MediaSourceLink; }
            set { _MediaSourceLink = value; OnPropertyChanged(nameof(MediaSourceLink)); OnPropertyChanged(nameof(DisplayMediaSource)); }
        }

        /// <summary>
        /// The picked image before (and while) it is uploaded.
        /// </summary>
        [JsonIgnore]
        public ImageSource MediaSourceActual
        {
            get { return _MediaSourceActual; }
            set { _MediaSourceActual = value; OnPropertyChanged(nameof(MediaSourceActual)); OnPropertyChanged(nameof(DisplayMediaSource)); }
        }

        /// <summary>
        /// The local image if there is one, else the server's link; nothing while the media is
        /// hidden (not downloaded until tapped).
        /// </summary>
        [JsonIgnore]
        public ImageSource DisplayMediaSource
        {
            get
            {
                if (HideMedia)
                    return null;
                if (MediaSourceActual != null)
                    return MediaSourceActual;
                return string.IsNullOrEmpty(MediaSourceLink) ? null : (ImageSource)MediaSourceLink;
            }
        }

        [JsonIgnore]
        public string LoadingImage
        {
            get { return _LoadingImage; }
            set { _LoadingImage = value; OnPropertyChanged(nameof(LoadingImage)); }
        }

        /// <summary>
        /// Set by the server on received media when the user turned automatic media download off.
        /// </summary>
        public bool HideMedia
        {
            get { return _HideMedia; }
            set { _HideMedia = value; OnPropertyChanged(nameof(HideMedia)); OnPropertyChanged(nameof(DisplayMediaSource)); }
        }

        public string AttachmentName
        {
            get { return _AttachmentName; }
            set { _AttachmentName = value; OnPropertyChanged(nameof(AttachmentName)); }
        }

        public string AttachmentLink
        {
            get { return _AttachmentLink; }
            set { _AttachmentLink = value; OnPropertyChanged(nameof(AttachmentLink)); }
        }

        [JsonIgnore]
        public string DocumentImage
        {
            get { return _DocumentImage; }
            set { _DocumentImage = value; OnPropertyChanged(nameof(DocumentImage)); }
        }

        [JsonIgnore]
        public bool IsBusy
        {
            get { return _IsBusy; }
            set { _IsBusy = value; OnPropertyChanged(nameof(IsBusy)); }
        }

        /// <summary>
        /// The kind of bubble: a Send or Receive message with a document is an attachment, one
        /// with an image (a link or a local picture) is media, otherwise text.
        /// </summary>
        [JsonIgnore]
        public MsgType GetMsgType
        {
            get
            {
                bool IsAttachment = !string.IsNullOrEmpty(AttachmentName);
                bool IsMedia = !string.IsNullOrEmpty(MediaSourceLink) || MediaSourceActual != null;
                switch (MessageType)
                {
                    case MsgType.Send:
                        return IsAttachment ? MsgType.SendAttachment : IsMedia ? MsgType.SendMedia : MsgType.Send;
                    case MsgType.Receive:
                        return IsAttachment ? MsgType.ReceivceAttachment : IsMedia ? MsgType.ReceiveMedia : MsgType.Receive;
                    default:
                        return MessageType;
                }
            }
        }
    }

    /// <summary>
    /// One page of a conversation (Chat/GetChatDetailData).
    /// </summary>
    public class ChatDetails
    {
        public List<ChatDetail> ChatDetail { get; set; }
        /// <summary>
        /// Image of the other person or of the group.
        /// </summary>
        public string UserProfile { get; set; }
        /// <summary>
        /// The other person accepts chat messages.
        /// </summary>
        public bool IsAvailable { get; set; }
    }

    /// <summary>
    /// Request body of Chat/GetChatDetailData.
    /// </summary>
    public class GetChatModel
    {
        public int PageIndex { get; set; }
        public string ToContactId { get; set; }
        public bool IsGroup { get; set; }
    }

    /// <summary>
    /// Request body of Chat/InsertUpdateChatDetails: a text, an image (base64 in ImageSource) or a
    /// document (base64 in Attachment).
    /// </summary>
    public class SendMessageModel
    {
        public string ContactId { get; set; }
        public string Message { get; set; }
        public bool IsGroup { get; set; }
        public string ImageName { get; set; }
        public string ImageSource { get; set; }
        public string Attachment { get; set; }
        public string AttachmentName { get; set; }
    }
}
