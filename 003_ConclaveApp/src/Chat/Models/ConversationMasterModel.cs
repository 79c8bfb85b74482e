/*
 * Holds one conversation row as received in JSON and derives display values from its unread count
 * for Xamarin.Forms bindings. IsBlocked and IsMute raise OnPropertyChanged when set, so a bound
 * row can update in place; the auto-properties don't notify. The derived members are marked
 * JsonIgnore and are computed on each read from PendingMessage.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace ConclaveApp.Chat.Models
{
    public class ConversationMasterModel : BaseModel
    {
        [JsonIgnore]
        public int Index;
        [JsonProperty("ChatFromContactId")]
        public string ContactId { get; set; }
        [JsonProperty("ChatFromPerson")]
        public string ContactName { get; set; }
        [JsonProperty("ProfileImage")]
        public string Profile { get; set; }
        /// <summary>
        /// Has no attribute, so it binds by its own name, LastUpdate.
        /// </summary>
        public string LastUpdate { get; set; }
        [JsonProperty("CurrentChatMSG")]
        public string LastMessage { get; set; }
        [JsonProperty("TotalUnRead")]
        public int PendingMessage { get; set; }
        [JsonProperty("MSGDATE")]
        public string TimeNotation { get; set; }
        [JsonProperty("IsPinned")]
        public bool IsPin { get; set; }
        private bool isBlocked = false;
        [JsonProperty("IsBlocked")]
        public bool IsBlocked
        {
            get { return isBlocked; }
            set { isBlocked = value; OnPropertyChanged("IsBlocked"); }
        }

        private bool _IsMute;
        [JsonProperty("IsMute")]
        public bool IsMute
        {
            get { return _IsMute; }
            set { _IsMute = value; OnPropertyChanged("IsMute"); }
        }
        [JsonProperty("IsGroup")]
        public bool IsGroup { get; set; }
        [JsonIgnore]
        public int BadgeWidth
        {
            get
            {
                if (PendingMessage > 999 && PendingMessage <= 9999)
                    return 30;
                if (PendingMessage > 9999)
                    return 40;
                return 15;
            }
        }
        [JsonIgnore]
        public bool PendingMessageVisible => PendingMessage > 0;
        [JsonIgnore]
        public Xamarin.Forms.FontAttributes GetFontAttributes
        {
            get
            {
                if (PendingMessageVisible)
                {
                    return Xamarin.Forms.FontAttributes.Bold;
                }
                else
                    return Xamarin.Forms.FontAttributes.None;
            }
        }
        [JsonIgnore]
        public Color GetColor
        {
            get
            {
                if (PendingMessageVisible == false)
                    return (Color)Application.Current.Resources["darkGray"];
                else return Color.Black;
            }
        }
    }
}
