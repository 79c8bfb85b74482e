// Stand-in for the event API's chat groups (Chat controller): create, details (members, image messages), leave,
// rename and change the image, from ChatState. Any member may rename or change the image.
using System;
using System.Collections.Generic;
using System.Linq;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class ChatGroups
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Chat");

            // A new group of the caller (admin) and the listed contacts, with an optional image.
            group.MapPost("CreateGroupChat", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<GroupInput>(request);
                if (input == null || string.IsNullOrWhiteSpace(input.GroupName))
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    if ((input.GroupMembers ?? new List<int>()).Any(id => !state.IsPerson(id)))
                        return Results.NotFound();
                }
                string image = null;
                if (!string.IsNullOrEmpty(input.GroupProfile))
                {
                    try
                    {
                        image = Chat.Upload(store, request, input.GroupProfileImageName ?? "group.jpg", input.GroupProfile);
                    }
                    catch (FormatException)
                    {
                        return Results.BadRequest();
                    }
                }
                lock (state)
                {
                    var members = new List<int> { user.UserId };
                    members.AddRange((input.GroupMembers ?? new List<int>()).Where(id => id != user.UserId).Distinct());
                    var g = new ChatGroup
                    {
                        GroupId = state.NewGroupId(),
                        GroupName = input.GroupName.Trim(),
                        Image = image,
                        CreatedBy = user.UserId,
                        Members = members,
                        Created = DateTime.Now,
                    };
                    state.Groups[g.GroupId] = g;
                    return Results.Json(Info(state, request, g));
                }
            });

            group.MapPost("GetGroupDeatil", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<GroupInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    if (!state.Groups.TryGetValue(input.GroupId, out var g))
                        return Results.NotFound();
                    if (!g.Members.Contains(user.UserId))
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    return Results.Json(Info(state, request, g));
                }
            });

            // The caller leaves the group; false when he is not in it.
            group.MapPost("LeftGroupMembership", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<GroupInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    if (!state.Groups.TryGetValue(input.GroupId, out var g) || !g.Members.Remove(user.UserId))
                        return Results.Json(false);
                    state.Unread.Remove((user.UserId, g.GroupId));
                    state.Pins.Remove((user.UserId, g.GroupId));
                    return Results.Json(true);
                }
            });

            group.MapPost("UpdateGroupName", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<GroupInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    if (string.IsNullOrWhiteSpace(input.GroupName) || !state.IsMember(input.GroupId, user.UserId))
                        return Results.Json(false);
                    state.Groups[input.GroupId].GroupName = input.GroupName.Trim();
                    return Results.Json(true);
                }
            });

            // Stores the new image and answers its link.
            group.MapPost("UpdateGroupImage", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<GroupInput>(request);
                if (input == null || string.IsNullOrEmpty(input.GroupProfile))
                    return Results.BadRequest();
                var state = ChatState.For(store);
                lock (state)
                {
                    if (!state.IsMember(input.GroupId, user.UserId))
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                }
                string link;
                try
                {
                    link = Chat.Upload(store, request, input.GroupProfileImageName ?? "group.jpg", input.GroupProfile);
                }
                catch (FormatException)
                {
                    return Results.BadRequest();
                }
                lock (state)
                {
                    state.Groups[input.GroupId].Image = link;
                    return Results.Json(link);
                }
            });
        }

        // Members (creator first as admin) and the group's image messages.
        private static GroupInfoAnswer Info(ChatState state, HttpRequest request, ChatGroup g)
        {
            var medias = state.Messages.Where(m => m.IsGroup && m.To == g.GroupId && !m.Deleted && !string.IsNullOrEmpty(m.Media)).ToList();
            return new GroupInfoAnswer
            {
                GroupId = g.GroupId.ToString(),
                GroupName = g.GroupName,
                GroupProfile = Chat.Link(request, g.Image),
                CreatedBy = g.CreatedBy.ToString(),
                MemberDeatilLists = g.Members.OrderByDescending(id => id == g.CreatedBy).Select(id =>
                {
                    state.Contacts.TryGetValue(id, out var c);
                    return new GroupMemberAnswer
                    {
                        MemberId = id.ToString(),
                        MemberName = state.NameOf(id),
                        ProfileImage = Chat.Link(request, c?.Photo),
                        Designation = c?.Designation,
                        Organization = c?.OrgName,
                        IsAdmin = id == g.CreatedBy,
                    };
                }).ToList(),
                groupMedias = medias.Select((m, i) => new GroupMediaAnswer
                {
                    SlNo = (i + 1).ToString(),
                    MediaId = m.MessageId.ToString(),
                    MessageId = m.MessageId.ToString(),
                    SenderId = m.From.ToString(),
                    ReceiverId = g.GroupId.ToString(),
                    ImageFileName = m.MediaName ?? System.IO.Path.GetFileName(m.Media),
                    ImageFolderName = "chat",
                    ImageApiPath = Chat.Link(request, m.Media),
                    DownloadExpiryDt = m.Time.AddDays(30),
                }).ToList(),
            };
        }
    }
}
