// Stand-in for the event API's chat database: data.json "Chat" loaded once per server, then kept in memory with
// everything the chat calls store (messages, unread counts, pins, mutes, blocks, favourites, groups, settings).
// Lock the state (lock (state)) around every use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using EventServer.Models;

namespace EventServer
{
    public class ChatState
    {
        public const int PageSize = 20;
        public const int MaxPins = 3;
        // Group ids are numbered from here, apart from contact ids.
        public const int FirstGroupId = 9001;

        private static readonly ConditionalWeakTable<DataStore, ChatState> all = new ConditionalWeakTable<DataStore, ChatState>();

        private readonly Dictionary<int, string> userNames;
        private int nextMessageId;
        private int nextGroupId;

        public Dictionary<int, ChatContact> Contacts { get; }
        public List<ChatMessage> Messages { get; }
        public Dictionary<int, ChatGroup> Groups { get; }
        public List<ChatMuteSpan> MuteSpans { get; }
        // (user, conversation id) -> unread count.
        public Dictionary<(int User, int With), int> Unread { get; } = new Dictionary<(int, int), int>();
        public HashSet<(int User, int With)> Pins { get; } = new HashSet<(int, int)>();
        public HashSet<(int User, int With)> Blocks { get; } = new HashSet<(int, int)>();
        public HashSet<(int User, int With)> Favourites { get; } = new HashSet<(int, int)>();
        // (user, conversation id) -> muted until.
        public Dictionary<(int User, int With), DateTime> Mutes { get; } = new Dictionary<(int, int), DateTime>();
        // Per user: personal messaging on, automatic media download on, wallpaper link (null: default).
        public Dictionary<int, bool> Available { get; } = new Dictionary<int, bool>();
        public Dictionary<int, bool> DownloadMedia { get; } = new Dictionary<int, bool>();
        public Dictionary<int, string> Wallpapers { get; } = new Dictionary<int, string>();

        private ChatState(DataStore store)
        {
            ChatData data;
            lock (store.Sync)
            {
                data = store.Area<ChatData>("Chat") ?? new ChatData();
                userNames = store.Users.ToDictionary(u => u.UserId, u => u.UserName);
            }
            Contacts = data.Contacts.ToDictionary(c => c.ContactId);
            Messages = data.Messages.OrderBy(m => m.Time).ThenBy(m => m.MessageId).ToList();
            Groups = data.Groups.ToDictionary(g => g.GroupId);
            MuteSpans = data.MuteSpans;
            foreach (var u in data.Unread)
                Unread[(u.UserId, u.ContactId)] = u.Count;
            foreach (var f in data.Favourites)
                Favourites.Add((f.UserId, f.ContactId));
            foreach (var b in data.Blocks)
                Blocks.Add((b.UserId, b.ContactId));
            foreach (var c in Contacts.Values)
            {
                Available[c.ContactId] = c.AvailableForChat;
                DownloadMedia[c.ContactId] = c.DownloadChatMedia;
            }
            nextMessageId = Messages.Select(m => m.MessageId).DefaultIfEmpty(0).Max() + 1;
            nextGroupId = Math.Max(FirstGroupId, Groups.Keys.DefaultIfEmpty(0).Max() + 1);
        }

        public static ChatState For(DataStore store)
        {
            return all.GetValue(store, s => new ChatState(s));
        }

        public int NewMessageId() => nextMessageId++;

        public int NewGroupId() => nextGroupId++;

        // Name of a contact or user; null when unknown.
        public string NameOf(int id)
        {
            if (Contacts.TryGetValue(id, out var c) && !string.IsNullOrEmpty(c.Name))
                return c.Name;
            return userNames.TryGetValue(id, out var name) ? name : null;
        }

        // A person one can write to: a contact or a user.
        public bool IsPerson(int id) => Contacts.ContainsKey(id) || userNames.ContainsKey(id);

        public bool IsAvailable(int id) => !Available.TryGetValue(id, out var on) || on;

        public bool DownloadsMedia(int id) => !DownloadMedia.TryGetValue(id, out var on) || on;

        public bool IsMuted(int user, int with) => Mutes.TryGetValue((user, with), out var until) && until > DateTime.Now;

        public bool IsMember(int groupId, int user) => Groups.TryGetValue(groupId, out var g) && g.Members.Contains(user);

        public int UnreadOf(int user, int with) => Unread.TryGetValue((user, with), out var n) ? n : 0;

        public void AddUnread(int user, int with) => Unread[(user, with)] = UnreadOf(user, with) + 1;

        // The messages of a conversation the user sees, oldest first: with a contact, or in a group.
        public List<ChatMessage> Conversation(int user, int with, bool isGroup)
        {
            return Messages.Where(m => !m.Deleted && (isGroup
                    ? m.IsGroup && m.To == with
                    : !m.IsGroup && ((m.From == user && m.To == with) || (m.From == with && m.To == user && !m.Undelivered))))
                .ToList();
        }

        // Sender colour in groups: one of a few dark colours, by sender id.
        public static string ColorOf(int id)
        {
            var colors = new[] { "#2E7D32", "#1565C0", "#AD1457", "#EF6C00", "#6A1B9A", "#00838F", "#5D4037" };
            return colors[Math.Abs(id) % colors.Length];
        }

        // Time of a message in its bubble: "HH:mm" today, else "dd MMM HH:mm".
        public static string BubbleTime(DateTime time)
        {
            return time.ToString(time.Date == DateTime.Today ? "HH:mm" : "dd MMM HH:mm", CultureInfo.InvariantCulture);
        }

        // Time of the last message in the conversation list: "HH:mm" today, "Yesterday", else "dd/MM/yyyy".
        public static string ListTime(DateTime time)
        {
            if (time.Date == DateTime.Today)
                return time.ToString("HH:mm", CultureInfo.InvariantCulture);
            if (time.Date == DateTime.Today.AddDays(-1))
                return "Yesterday";
            return time.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        // The text a conversation row shows for a message.
        public static string Summary(ChatMessage m)
        {
            if (!string.IsNullOrWhiteSpace(m.Message))
                return m.Message;
            if (!string.IsNullOrEmpty(m.AttachmentName))
                return m.AttachmentName;
            return string.IsNullOrEmpty(m.Media) ? "" : "Photo";
        }
    }
}
