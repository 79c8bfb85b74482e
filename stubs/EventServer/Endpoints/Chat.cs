// Stand-in for the event API's Chat controller: conversations and messages (with uploaded images and documents),
// the conversation list, unread counters, pins, mutes, blocks, contacts, favourites and chat settings, from
// ChatState. The caller is the user of the Token header. Groups: Endpoints/ChatGroups.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.StaticFiles;

namespace EventServer.Endpoints
{
    public static class Chat
    {
        // The app sends ids as JSON strings ("12") or numbers.
        private static readonly JsonSerializerOptions BodyJson = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
        };

        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Chat");

            // True when the caller has blocked UserId.
            group.MapGet("UserBlockStatus", (HttpRequest request, DataStore store, int UserId) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var state = ChatState.For(store);
                lock (state)
                {
                    return Results.Json(state.Blocks.Contains((user.UserId, UserId)));
                }
            });

            // A page (1 = newest, PageSize messages, oldest first) of the conversation with a contact or of a group.
            // Header IsAllowed: the caller's personal messaging is on.
            group.MapPost("GetChatDetailData", async (HttpRequest request, HttpResponse response, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<ChatPageInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    string profile;
                    bool available;
                    if (input.IsGroup)
                    {
                        if (!state.Groups.TryGetValue(input.ToContactId, out var g))
                            return Results.NotFound();
                        if (!g.Members.Contains(user.UserId))
                            return Results.StatusCode(StatusCodes.Status403Forbidden);
                        profile = Link(request, g.Image);
                        available = true;
                    }
                    else
                    {
                        if (!state.IsPerson(input.ToContactId) || input.ToContactId == user.UserId)
                            return Results.NotFound();
                        profile = Link(request, state.Contacts.TryGetValue(input.ToContactId, out var c) ? c.Photo : null);
                        available = state.IsAvailable(input.ToContactId);
                    }
                    var all = state.Conversation(user.UserId, input.ToContactId, input.IsGroup);
                    var end = all.Count - (Math.Max(1, input.PageIndex) - 1) * ChatState.PageSize;
                    var start = Math.Max(0, end - ChatState.PageSize);
                    var page = end <= 0 ? new List<ChatMessage>() : all.GetRange(start, end - start);
                    response.Headers["IsAllowed"] = state.IsAvailable(user.UserId) ? "true" : "false";
                    return Results.Json(new
                    {
                        ChatDetail = page.Select(m => Detail(state, request, m, user.UserId)).ToList(),
                        UserProfile = profile,
                        IsAvailable = available,
                    });
                }
            });

            // Stores a text, an image (ImageSource base64 + ImageName, Message the caption) or a document
            // (Attachment base64 + AttachmentName) and answers it as the sender sees it.
            group.MapPost("InsertUpdateChatDetails", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<ChatSendInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var hasImage = !string.IsNullOrEmpty(input.ImageSource);
                var hasDocument = !string.IsNullOrEmpty(input.Attachment);
                if (string.IsNullOrWhiteSpace(input.Message) && !hasImage && !hasDocument)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    if (input.IsGroup)
                    {
                        if (!state.Groups.ContainsKey(input.ContactId))
                            return Results.NotFound();
                        if (!state.IsMember(input.ContactId, user.UserId))
                            return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    else
                    {
                        if (!state.IsPerson(input.ContactId) || input.ContactId == user.UserId)
                            return Results.NotFound();
                        // Not to a contact the caller blocked, nor to one whose personal messaging is off.
                        if (state.Blocks.Contains((user.UserId, input.ContactId)) || !state.IsAvailable(input.ContactId))
                            return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    if (!state.IsAvailable(user.UserId))
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                }

                string media = null, document = null;
                try
                {
                    if (hasImage)
                        media = Upload(store, request, input.ImageName ?? "photo.jpg", input.ImageSource);
                    if (hasDocument)
                        document = Upload(store, request, input.AttachmentName ?? "document", input.Attachment);
                }
                catch (FormatException)
                {
                    return Results.BadRequest();
                }

                lock (state)
                {
                    var message = new ChatMessage
                    {
                        MessageId = state.NewMessageId(),
                        From = user.UserId,
                        To = input.ContactId,
                        IsGroup = input.IsGroup,
                        Message = input.Message,
                        MediaName = hasImage ? input.ImageName : null,
                        Media = media,
                        AttachmentName = hasDocument ? input.AttachmentName ?? "document" : null,
                        Attachment = document,
                        Time = DateTime.Now,
                        // A recipient who blocked the sender does not get it.
                        Undelivered = !input.IsGroup && state.Blocks.Contains((input.ContactId, user.UserId)),
                    };
                    state.Messages.Add(message);
                    if (input.IsGroup)
                    {
                        foreach (var member in state.Groups[input.ContactId].Members.Where(m => m != user.UserId))
                            state.AddUnread(member, input.ContactId);
                    }
                    else if (!message.Undelivered)
                    {
                        state.AddUnread(input.ContactId, user.UserId);
                    }
                    return Results.Json(Detail(state, request, message, user.UserId));
                }
            });

            // The caller has read the conversation with ContactIdTo (a contact or a group).
            group.MapGet("ResetCounter", (HttpRequest request, DataStore store, int ContactIdTo) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var state = ChatState.For(store);
                lock (state)
                {
                    state.Unread.Remove((user.UserId, ContactIdTo));
                    return Results.Json(true);
                }
            });

            // Deletes the listed messages that the caller sent.
            group.MapPost("DeleteChatMedia", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<ChatDeleteInput>(request);
                if (input?.MSGId == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    var deleted = 0;
                    foreach (var m in state.Messages.Where(m => input.MSGId.Contains(m.MessageId) && m.From == user.UserId && !m.Deleted))
                    {
                        m.Deleted = true;
                        deleted++;
                    }
                    return Results.Json(deleted > 0);
                }
            });

            // The caller's conversations (contacts with a message, groups he belongs to): pinned first, then
            // the latest first; PageSize a page.
            group.MapPost("GetChatData", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<ChatPageInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    var rows = new List<(ConversationAnswer Row, DateTime Last)>();
                    var contacts = state.Messages
                        .Where(m => !m.IsGroup && !m.Deleted && (m.From == user.UserId || (m.To == user.UserId && !m.Undelivered)))
                        .Select(m => m.From == user.UserId ? m.To : m.From)
                        .Distinct();
                    foreach (var id in contacts)
                    {
                        var last = state.Conversation(user.UserId, id, false).Last();
                        rows.Add((Row(state, request, user.UserId, id, false, state.NameOf(id),
                            state.Contacts.TryGetValue(id, out var c) ? c.Photo : null, last, last.Time), last.Time));
                    }
                    foreach (var g in state.Groups.Values.Where(g => g.Members.Contains(user.UserId)))
                    {
                        var last = state.Conversation(user.UserId, g.GroupId, true).LastOrDefault();
                        var time = last?.Time ?? g.Created;
                        rows.Add((Row(state, request, user.UserId, g.GroupId, true, g.GroupName, g.Image, last, time), time));
                    }
                    var page = rows.OrderByDescending(r => r.Row.IsPinned).ThenByDescending(r => r.Last)
                        .Skip((Math.Max(1, input.PageIndex) - 1) * ChatState.PageSize).Take(ChatState.PageSize)
                        .Select(r => r.Row).ToList();
                    return Results.Json(page);
                }
            });

            // Pins or unpins the listed conversations; more than MaxPins pinned in all is refused (false, no change).
            group.MapPost("UpdateChatPinnned", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<ChatPinInput>(request);
                if (input?.ToId == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    var keys = input.ToId.Select(id => (user.UserId, id)).ToList();
                    if (input.IsPinned && state.Pins.Count(p => p.User == user.UserId) + keys.Count(k => !state.Pins.Contains(k)) > ChatState.MaxPins)
                        return Results.Json(false);
                    foreach (var key in keys)
                    {
                        if (input.IsPinned)
                            state.Pins.Add(key);
                        else
                            state.Pins.Remove(key);
                    }
                    return Results.Json(true);
                }
            });

            group.MapGet("GetMuteForNotification", (HttpRequest request, DataStore store) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                var state = ChatState.For(store);
                lock (state)
                {
                    return Results.Json(new { MuteForDetail = state.MuteSpans.OrderBy(s => s.Id).ToList() });
                }
            });

            // Mutes the listed conversations until MuteFor, or unmutes them.
            group.MapPost("InsertUpdateMuteChatContact", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<ChatMuteInput>(request);
                if (input?.MuteTo == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    foreach (var id in input.MuteTo)
                    {
                        if (input.IsMute)
                            state.Mutes[(user.UserId, id)] = input.MuteFor;
                        else
                            state.Mutes.Remove((user.UserId, id));
                    }
                    return Results.Json(true);
                }
            });

            group.MapPost("BlockUser", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<ChatBlockInput>(request);
                if (input?.BlockUser == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    foreach (var id in input.BlockUser.Where(id => id != user.UserId))
                    {
                        if (input.IsBlock)
                            state.Blocks.Add((user.UserId, id));
                        else
                            state.Blocks.Remove((user.UserId, id));
                    }
                    return Results.Json(true);
                }
            });

            // Contacts other than the caller, by name, filtered by the non-empty fields (name and organisation
            // contain, sector and city equal); IsBlocked: only those the caller blocked. PageSize a page.
            group.MapPost("SearchContact", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<ContactSearchInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var sectors = SectorNames(store, input.Sectors);
                var state = ChatState.For(store);
                lock (state)
                {
                    var found = state.Contacts.Values
                        .Where(c => c.ContactId != user.UserId)
                        .Where(c => !input.IsBlocked || state.Blocks.Contains((user.UserId, c.ContactId)))
                        .Where(c => Contains(state.NameOf(c.ContactId), input.ContactName))
                        .Where(c => Contains(c.OrgName, input.OrgName))
                        .Where(c => sectors == null || sectors.Contains(c.Sector ?? ""))
                        .Where(c => string.IsNullOrWhiteSpace(input.City) || string.Equals(c.City, input.City.Trim(), StringComparison.OrdinalIgnoreCase))
                        .OrderBy(c => state.NameOf(c.ContactId), StringComparer.OrdinalIgnoreCase);
                    return Results.Json(Page(found, input.PageIndex).Select(c => Contact(state, request, user.UserId, c)).ToList());
                }
            });

            group.MapGet("GetFavouriteForChat", (HttpRequest request, DataStore store, int PageIndex) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var state = ChatState.For(store);
                lock (state)
                {
                    var found = state.Contacts.Values
                        .Where(c => state.Favourites.Contains((user.UserId, c.ContactId)))
                        .OrderBy(c => state.NameOf(c.ContactId), StringComparer.OrdinalIgnoreCase);
                    return Results.Json(Page(found, PageIndex).Select(c => Contact(state, request, user.UserId, c)).ToList());
                }
            });

            group.MapPost("FavouriteForChat", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<FavouriteInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    if (!state.Contacts.ContainsKey(input.ContactId) || input.ContactId == user.UserId)
                        return Results.Json(false);
                    if (input.IsFavourite)
                        state.Favourites.Add((user.UserId, input.ContactId));
                    else
                        state.Favourites.Remove((user.UserId, input.ContactId));
                    return Results.Json(true);
                }
            });

            // Personal messaging on (1) or off (0); the value comes in the query (the body repeats it).
            group.MapPost("UpdateAvailableForChat", (HttpRequest request, DataStore store, int AvailabeChat) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (AvailabeChat != 0 && AvailabeChat != 1)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    state.Available[user.UserId] = AvailabeChat == 1;
                    return Results.Json(true);
                }
            });

            group.MapPost("UpdateDownloadChatMediaSetting", (HttpRequest request, DataStore store, int DownloadChatMedia) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (DownloadChatMedia != 0 && DownloadChatMedia != 1)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    state.DownloadMedia[user.UserId] = DownloadChatMedia == 1;
                    return Results.Json(true);
                }
            });

            group.MapPost("GetAvailableForChat", (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var state = ChatState.For(store);
                lock (state)
                {
                    return Results.Json(new[]
                    {
                        new { AvailabeChat = state.IsAvailable(user.UserId) ? 1 : 0, DownloadChatMedia = state.DownloadsMedia(user.UserId) ? 1 : 0 },
                    });
                }
            });

            // Stores the uploaded image as the caller's wallpaper; no image restores the default (null).
            group.MapPost("UpdateWallpaperForChat", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await ReadBody<WallpaperInput>(request);
                if (input == null)
                    return Results.BadRequest();
                string link = null;
                if (!string.IsNullOrEmpty(input.Image))
                {
                    try
                    {
                        link = Upload(store, request, input.ImageName ?? "wallpaper.jpg", input.Image);
                    }
                    catch (FormatException)
                    {
                        return Results.BadRequest();
                    }
                }
                var state = ChatState.For(store);
                lock (state)
                {
                    state.Wallpapers[user.UserId] = link;
                    return Results.Json(new[] { new { WallpaperUrl = link } });
                }
            });

            group.MapGet("GetWallpaperChat", (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var state = ChatState.For(store);
                lock (state)
                {
                    // No wallpaper: the JSON literal null.
                    return state.Wallpapers.TryGetValue(user.UserId, out var link) && link != null
                        ? Results.Json(link)
                        : Results.Content("null", "application/json; charset=utf-8");
                }
            });

            // Sum of the caller's unread counts (groups he left not counted).
            group.MapGet("Chat_UnreadMsgCount", (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var state = ChatState.For(store);
                lock (state)
                {
                    return Results.Json(state.Unread
                        .Where(u => u.Key.User == user.UserId && (!state.Groups.ContainsKey(u.Key.With) || state.IsMember(u.Key.With, user.UserId)))
                        .Sum(u => u.Value));
                }
            });

            // Seeded documents, built as PDFs.
            group.MapGet("Document/{id:int}", (int id, DataStore store) =>
            {
                var state = ChatState.For(store);
                lock (state)
                {
                    var m = state.Messages.FirstOrDefault(x => x.MessageId == id && !x.Deleted && x.AttachmentLines != null);
                    if (m == null)
                        return Results.NotFound();
                    return Results.File(SimplePdf.Build(Path.GetFileNameWithoutExtension(m.AttachmentName), m.AttachmentLines), "application/pdf", m.AttachmentName);
                }
            });
        }

        /// <summary>
        /// Reads the JSON body (ids as strings or numbers); null when empty or not readable.
        /// </summary>
        public static async Task<T> ReadBody<T>(HttpRequest request) where T : class
        {
            try
            {
                return await JsonSerializer.DeserializeAsync<T>(request.Body, BodyJson);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps base64 content under a link of this server (Files/...); FormatException when not base64.
        /// </summary>
        public static string Upload(DataStore store, HttpRequest request, string name, string base64)
        {
            var bytes = Convert.FromBase64String(base64);
            name = Path.GetFileName(name);
            if (string.IsNullOrWhiteSpace(name))
                name = "file";
            return Files.Publish(store, request, name, bytes, ContentType(name));
        }

        /// <summary>
        /// A picture or file of the data as a link: links stay, names of files in assets/media/ become Event/Media links.
        /// </summary>
        public static string Link(HttpRequest request, string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            return Uri.TryCreate(value, UriKind.Absolute, out _) ? value : Event.MediaLink(request, value);
        }

        private static string ContentType(string name)
        {
            return new FileExtensionContentTypeProvider().TryGetContentType(name, out var type) ? type : "application/octet-stream";
        }

        private static IEnumerable<T> Page<T>(IEnumerable<T> items, int pageIndex)
        {
            return items.Skip((Math.Max(1, pageIndex) - 1) * ChatState.PageSize).Take(ChatState.PageSize);
        }

        private static bool Contains(string value, string part)
        {
            return string.IsNullOrWhiteSpace(part) || (value ?? "").IndexOf(part.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // Names of the sectors asked for (names or ids of data.json "Sectors", comma separated); null: all.
        private static HashSet<string> SectorNames(DataStore store, string sectors)
        {
            if (string.IsNullOrWhiteSpace(sectors))
                return null;
            List<ProjectSector> known;
            lock (store.Sync)
            {
                known = store.Area<List<ProjectSector>>("Sectors") ?? new List<ProjectSector>();
            }
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in sectors.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                names.Add(known.FirstOrDefault(s => s.SectorId.ToString() == part)?.SectorName ?? part);
            return names;
        }

        // A message as the user sees it.
        public static ChatDetailAnswer Detail(ChatState state, HttpRequest request, ChatMessage m, int user)
        {
            var mine = m.From == user;
            var media = Link(request, m.Media);
            return new ChatDetailAnswer
            {
                MessageID = m.MessageId,
                MessageType = mine ? "Send" : "Receive",
                Message = m.Message,
                Time = ChatState.BubbleTime(m.Time),
                Name = m.IsGroup ? state.NameOf(m.From) : null,
                NameColor = m.IsGroup ? ChatState.ColorOf(m.From) : null,
                MediaName = media == null ? null : m.MediaName ?? Path.GetFileName(m.Media),
                MediaSourceLink = media,
                HideMedia = media != null && !mine && !state.DownloadsMedia(user),
                AttachmentName = m.AttachmentName,
                AttachmentLink = m.AttachmentLines != null
                    ? Common.BaseAddress(request) + "Chat/Document/" + m.MessageId
                    : Link(request, m.Attachment),
            };
        }

        private static ConversationAnswer Row(ChatState state, HttpRequest request, int user, int id, bool isGroup, string name, string image, ChatMessage last, DateTime time)
        {
            return new ConversationAnswer
            {
                ChatFromContactId = id.ToString(),
                ChatFromPerson = name,
                ProfileImage = Link(request, image),
                LastUpdate = time.ToString("yyyy-MM-ddTHH:mm:ss"),
                CurrentChatMSG = last == null ? "" : ChatState.Summary(last),
                TotalUnRead = state.UnreadOf(user, id),
                MSGDATE = ChatState.ListTime(time),
                IsPinned = state.Pins.Contains((user, id)),
                IsBlocked = state.Blocks.Contains((user, id)),
                IsMute = state.IsMuted(user, id),
                IsGroup = isGroup,
            };
        }

        private static ContactAnswer Contact(ChatState state, HttpRequest request, int user, ChatContact c)
        {
            return new ContactAnswer
            {
                ContactId = c.ContactId.ToString(),
                ContactName = state.NameOf(c.ContactId),
                Designation = c.Designation,
                ProfilePicture = Link(request, c.Photo),
                OrgName = c.OrgName,
                isActiveForChat = state.IsAvailable(c.ContactId) ? "Available" : "",
                IsBlocked = state.Blocks.Contains((user, c.ContactId)),
            };
        }
    }
}
