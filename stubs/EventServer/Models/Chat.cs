// Stand-in for the event API's chat tables (data.json "Chat"): contacts' extra fields, messages, groups and
// per-user state seeds. Answers use the field names of the app's Chat models.
using System;
using System.Collections.Generic;

namespace EventServer.Models
{
    public class ChatData
    {
        public List<ChatContact> Contacts { get; set; } = new List<ChatContact>();
        public List<ChatMessage> Messages { get; set; } = new List<ChatMessage>();
        public List<ChatGroup> Groups { get; set; } = new List<ChatGroup>();
        public List<ChatUnread> Unread { get; set; } = new List<ChatUnread>();
        public List<ChatPair> Favourites { get; set; } = new List<ChatPair>();
        public List<ChatPair> Blocks { get; set; } = new List<ChatPair>();
        public List<ChatMuteSpan> MuteSpans { get; set; } = new List<ChatMuteSpan>();
    }

    // A person one can chat with. Name: only for people who are not in "Users" (users' names come from there).
    // Photo: an asset name or a link. City drives the "Near By" list.
    public class ChatContact
    {
        public int ContactId { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
        public string OrgName { get; set; }
        public string Sector { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string Photo { get; set; }
        public bool AvailableForChat { get; set; } = true;
        public bool DownloadChatMedia { get; set; } = true;
    }

    // One message from a user to a contact (To = contact id) or to a group (IsGroup, To = group id).
    // Media/Attachment: an asset name or a link; AttachmentLines: text of a seeded document (served as a PDF).
    public class ChatMessage
    {
        public int MessageId { get; set; }
        public int From { get; set; }
        public int To { get; set; }
        public bool IsGroup { get; set; }
        public string Message { get; set; }
        public string MediaName { get; set; }
        public string Media { get; set; }
        public string AttachmentName { get; set; }
        public string Attachment { get; set; }
        public List<string> AttachmentLines { get; set; }
        public DateTime Time { get; set; }
        // Not shown to the recipient (he had blocked the sender when it was sent).
        public bool Undelivered { get; set; }
        public bool Deleted { get; set; }
    }

    public class ChatGroup
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public string Image { get; set; }
        public int CreatedBy { get; set; }
        public List<int> Members { get; set; } = new List<int>();
        public DateTime Created { get; set; }
    }

    // Unread messages of UserId in the conversation with ContactId (a contact or a group).
    public class ChatUnread
    {
        public int UserId { get; set; }
        public int ContactId { get; set; }
        public int Count { get; set; }
    }

    // UserId marked ContactId (favourite, blocked).
    public class ChatPair
    {
        public int UserId { get; set; }
        public int ContactId { get; set; }
    }

    // The mute popup's spans; the app maps Id 1..7 to 1 h, 8 h, 1 day, 1 week, 30 days, 1 year, always.
    public class ChatMuteSpan
    {
        public int Id { get; set; }
        public string MuteFor { get; set; }
    }

    // Bodies the app sends (ids may come as JSON strings; read with numbers from strings allowed).
    public class ChatPageInput
    {
        public int PageIndex { get; set; }
        public int ToContactId { get; set; }
        public bool IsGroup { get; set; }
    }

    public class ChatSendInput
    {
        public int ContactId { get; set; }
        public string Message { get; set; }
        public bool IsGroup { get; set; }
        public string ImageName { get; set; }
        public string ImageSource { get; set; }
        public string Attachment { get; set; }
        public string AttachmentName { get; set; }
    }

    public class ChatPinInput
    {
        public List<int> ToId { get; set; }
        public bool IsPinned { get; set; }
    }

    public class ChatMuteInput
    {
        public List<int> MuteTo { get; set; }
        public bool IsMute { get; set; }
        public DateTime MuteFor { get; set; }
    }

    public class ChatBlockInput
    {
        public List<int> BlockUser { get; set; }
        public bool IsBlock { get; set; }
    }

    public class ChatDeleteInput
    {
        public List<int> MSGId { get; set; }
    }

    public class ContactSearchInput
    {
        public string OrgName { get; set; }
        public string ContactName { get; set; }
        public string Sectors { get; set; }
        public int PageIndex { get; set; }
        public string City { get; set; }
        public bool IsBlocked { get; set; }
    }

    public class FavouriteInput
    {
        public int ContactId { get; set; }
        public bool IsFavourite { get; set; }
    }

    public class WallpaperInput
    {
        public string ImageName { get; set; }
        public string Image { get; set; }
    }

    public class GroupInput
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public List<int> GroupMembers { get; set; }
        public string GroupProfile { get; set; }
        public string GroupProfileImageName { get; set; }
    }

    // Answers.
    public class ChatDetailAnswer
    {
        public int MessageID { get; set; }
        public string MessageType { get; set; }
        public string Message { get; set; }
        public string Time { get; set; }
        public string Name { get; set; }
        public string NameColor { get; set; }
        public string MediaName { get; set; }
        public string MediaSourceLink { get; set; }
        public bool HideMedia { get; set; }
        public string AttachmentName { get; set; }
        public string AttachmentLink { get; set; }
    }

    public class ConversationAnswer
    {
        public string ChatFromContactId { get; set; }
        public string ChatFromPerson { get; set; }
        public string ProfileImage { get; set; }
        public string LastUpdate { get; set; }
        public string CurrentChatMSG { get; set; }
        public int TotalUnRead { get; set; }
        public string MSGDATE { get; set; }
        public bool IsPinned { get; set; }
        public bool IsBlocked { get; set; }
        public bool IsMute { get; set; }
        public bool IsGroup { get; set; }
    }

    public class ContactAnswer
    {
        public string ContactId { get; set; }
        public string ContactName { get; set; }
        public string Designation { get; set; }
        public string ProfilePicture { get; set; }
        public string OrgName { get; set; }
        public string isActiveForChat { get; set; }
        public bool IsBlocked { get; set; }
    }

    public class GroupInfoAnswer
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public string GroupProfile { get; set; }
        public string CreatedBy { get; set; }
        public List<GroupMemberAnswer> MemberDeatilLists { get; set; }
        public List<GroupMediaAnswer> groupMedias { get; set; }
    }

    public class GroupMemberAnswer
    {
        public string MemberId { get; set; }
        public string MemberName { get; set; }
        public string ProfileImage { get; set; }
        public string Designation { get; set; }
        public string Organization { get; set; }
        public bool IsAdmin { get; set; }
    }

    public class GroupMediaAnswer
    {
        public string SlNo { get; set; }
        public string MediaId { get; set; }
        public string MessageId { get; set; }
        public string SenderId { get; set; }
        public string ReceiverId { get; set; }
        public string ImageFileName { get; set; }
        public string ImageFolderName { get; set; }
        public string ImageApiPath { get; set; }
        public DateTime DownloadExpiryDt { get; set; }
    }
}
