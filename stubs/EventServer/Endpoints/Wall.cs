// Stand-in for the event API's Wall controller: the social wall (posts with images and attachments, likes,
// comments, moderators of the module) and the live cast (the session live now and its web page). data.json
// "Wall" and "Cast" are loaded once per server and kept in memory with what the calls store. Names of people come
// from the chat contacts and users (ChatState).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Wall
    {
        private const int PageSize = 10;
        private const string Module = "MasterLiveWall";

        // Public so tests can change what the organisers or other phones would.
        public class State
        {
            public List<WallPost> Posts;
            public List<WallComment> Comments;
            public Dictionary<string, List<int>> Moderators;
            public List<CastSession> Casts;
            public int NextPostId;
            public int NextCommentId;
        }

        private static readonly ConditionalWeakTable<DataStore, State> all = new ConditionalWeakTable<DataStore, State>();

        public static State For(DataStore store)
        {
            return all.GetValue(store, s =>
            {
                lock (s.Sync)
                {
                    var wall = s.Area<WallData>("Wall") ?? new WallData();
                    var cast = s.Area<CastData>("Cast") ?? new CastData();
                    return new State
                    {
                        Posts = wall.Posts,
                        Comments = wall.Comments,
                        Moderators = new Dictionary<string, List<int>>(wall.Moderators, StringComparer.OrdinalIgnoreCase),
                        Casts = cast.Sessions,
                        NextPostId = wall.Posts.Select(p => p.WallId).DefaultIfEmpty(0).Max() + 1,
                        NextCommentId = wall.Comments.Select(c => c.CommentId).DefaultIfEmpty(0).Max() + 1,
                    };
                }
            });
        }

        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Wall");

            // The feed, newest first, PageSize a page; Title: only posts whose title holds it. A null body is page 1.
            group.MapPost("WallData", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<WallSearchInput>(request) ?? new WallSearchInput { PageIndex = 1 };
                var state = For(store);
                lock (state)
                {
                    return Results.Json(Feed(state, store, request, user.UserId, input.PageIndex, input.Title));
                }
            });

            // WallId 0 adds a post of the caller; another id changes that post (its writer or a moderator).
            // A new image comes as ImageBase64; a kept one keeps its link; none removes it. Answers the feed's page 1.
            group.MapPost("InsertWallData", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<WallPostInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var hasImage = !string.IsNullOrEmpty(input.ImageBase64) || !string.IsNullOrEmpty(input.ImageLink);
                if (string.IsNullOrWhiteSpace(input.Title) && string.IsNullOrWhiteSpace(input.Description) && !hasImage)
                    return Results.BadRequest();
                var state = For(store);
                WallPost post = null;
                lock (state)
                {
                    if (input.WallId != 0)
                    {
                        post = state.Posts.FirstOrDefault(p => p.WallId == input.WallId);
                        if (post == null)
                            return Results.NotFound();
                        if (post.PostedById != user.UserId && !IsModerator(state, user.UserId))
                            return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                }
                string uploaded = null;
                if (!string.IsNullOrEmpty(input.ImageBase64))
                {
                    try
                    {
                        uploaded = Chat.Upload(store, request, input.ImageName ?? "post.jpg", input.ImageBase64);
                    }
                    catch (FormatException)
                    {
                        return Results.BadRequest();
                    }
                }
                lock (state)
                {
                    if (post == null)
                    {
                        post = new WallPost { WallId = state.NextPostId++, PostedById = user.UserId, PostDate = DateTime.Now };
                        state.Posts.Add(post);
                    }
                    post.Title = input.Title?.Trim();
                    post.Description = input.Description?.Trim();
                    // What the app sends back unchanged stays as stored (asset names, seeded documents).
                    if (uploaded != null)
                        post.Image = uploaded;
                    else if (input.ImageLink != Chat.Link(request, post.Image))
                        post.Image = input.ImageLink;
                    if (input.AttachmentLink != AttachmentLink(request, post))
                    {
                        post.Attachment = input.AttachmentLink;
                        post.AttachmentName = input.AttachmentLink == null ? null : input.AttachmentName;
                        post.AttachmentLines = null;
                    }
                    return Results.Json(Feed(state, store, request, user.UserId, 1, null));
                }
            });

            // The post with its comments, oldest first; an unknown post gives Post null.
            group.MapPost("GetCommentDetails", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<WallIdInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = For(store);
                lock (state)
                {
                    var post = state.Posts.FirstOrDefault(p => p.WallId == input.WallId);
                    if (post == null)
                        return Results.Json(new { Post = (PostAnswer)null, Comments = new List<CommentAnswer>() });
                    return Results.Json(new
                    {
                        Post = Answer(state, store, request, user.UserId, post),
                        Comments = state.Comments.Where(c => c.PostId == post.WallId).OrderBy(c => c.CommentedOn).ThenBy(c => c.CommentId)
                            .Select(c => Answer(store, c)).ToList(),
                    });
                }
            });

            // Sets the caller's like of the post; answers the state and the count.
            group.MapPost("InsertLikeData", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<WallLikeInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = For(store);
                lock (state)
                {
                    var post = state.Posts.FirstOrDefault(p => p.WallId == input.PostId);
                    if (post == null)
                        return Results.NotFound();
                    if (input.IsLike)
                        post.LikedBy.Add(user.UserId);
                    else
                        post.LikedBy.Remove(user.UserId);
                    return Results.Json(new { PostId = post.WallId, IsLike = post.LikedBy.Contains(user.UserId), LikeCount = post.LikedBy.Count });
                }
            });

            // CommentId 0 adds a comment of the caller; another id changes the caller's own comment.
            group.MapPost("InsertCommemtData", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<WallCommentInput>(request);
                if (input == null || string.IsNullOrWhiteSpace(input.Comment))
                    return Results.BadRequest();
                var state = For(store);
                lock (state)
                {
                    if (!state.Posts.Any(p => p.WallId == input.PostId))
                        return Results.NotFound();
                    WallComment comment;
                    if (input.CommentId == 0)
                    {
                        comment = new WallComment { CommentId = state.NextCommentId++, PostId = input.PostId, CommentedBy = user.UserId, CommentedOn = DateTime.Now };
                        state.Comments.Add(comment);
                    }
                    else
                    {
                        comment = state.Comments.FirstOrDefault(c => c.CommentId == input.CommentId && c.PostId == input.PostId);
                        if (comment == null)
                            return Results.NotFound();
                        if (comment.CommentedBy != user.UserId)
                            return Results.StatusCode(StatusCodes.Status403Forbidden);
                    }
                    comment.Comment = input.Comment.Trim();
                    return Results.Json(Answer(store, comment));
                }
            });

            // Deletes a comment of the caller's, or any as a moderator.
            group.MapPost("DeleteComment", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<WallCommentInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = For(store);
                lock (state)
                {
                    var comment = state.Comments.FirstOrDefault(c => c.CommentId == input.CommentId && c.PostId == input.PostId);
                    if (comment == null || (comment.CommentedBy != user.UserId && !IsModerator(state, user.UserId)))
                        return Results.Json(false);
                    state.Comments.Remove(comment);
                    return Results.Json(true);
                }
            });

            // Titles of the posts, newest first, PageSize a page; title: only posts whose title holds it.
            group.MapPost("GetPostList", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<WallSearchInput>(request) ?? new WallSearchInput { PageIndex = 1 };
                var state = For(store);
                lock (state)
                {
                    var found = Matching(state, input.Title);
                    return Results.Json(new
                    {
                        PostList = found.Skip((Math.Max(1, input.PageIndex) - 1) * PageSize).Take(PageSize)
                            .Select(p => new { p.WallId, p.Title, PostedBy = NameOf(store, p.PostedById), p.PostDate }).ToList(),
                        TotalRecords = found.Count,
                    });
                }
            });

            // Deletes a post of the caller's, or any as a moderator, with its comments and likes.
            group.MapPost("DeleteWallPost", async (HttpRequest request, DataStore store) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                var input = await Chat.ReadBody<WallIdInput>(request);
                if (input == null)
                    return Results.BadRequest();
                var state = For(store);
                lock (state)
                {
                    var post = state.Posts.FirstOrDefault(p => p.WallId == input.WallId);
                    if (post == null || (post.PostedById != user.UserId && !IsModerator(state, user.UserId)))
                        return Results.Json(false);
                    state.Posts.Remove(post);
                    state.Comments.RemoveAll(c => c.PostId == post.WallId);
                    return Results.Json(true);
                }
            });

            // The moderators of the module named by str (the body repeats the name as a JSON string).
            group.MapPost("UserDetailForAccessModual", (HttpRequest request, DataStore store, string str) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                var state = For(store);
                lock (state)
                {
                    var ids = state.Moderators.TryGetValue(str ?? "", out var list) ? list : new List<int>();
                    var chat = ChatState.For(store);
                    lock (chat)
                    {
                        return Results.Json(ids.Select(id => new { UserId = id, Name = chat.NameOf(id) }).ToList());
                    }
                }
            });

            // Text of the session live now for the banner; "" when none.
            group.MapGet("GetCastSession", (HttpRequest request, DataStore store) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                var live = Live(store);
                return Results.Json(live == null ? "" : "Live now: " + live.Title + (string.IsNullOrEmpty(live.Hall) ? "" : ", " + live.Hall));
            });

            // Id of the session live now; 0 when none.
            group.MapGet("GetCurrentCast", (HttpRequest request, DataStore store) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                return Results.Json(Live(store)?.CastId ?? 0);
            });

            // Link of the web page of a cast.
            group.MapGet("GetCastLink", (HttpRequest request, DataStore store, int CastId) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                if (Cast(store, CastId) == null)
                    return Results.NotFound();
                return Results.Json(Common.BaseAddress(request) + "Wall/CastPage?CastId=" + CastId);
            });

            // The cast's web page (what the app's web view shows).
            group.MapGet("CastPage", (DataStore store, int CastId) =>
            {
                var cast = Cast(store, CastId);
                if (cast == null)
                    return Results.NotFound();
                string Enc(string s) => WebUtility.HtmlEncode(s ?? "");
                var html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + Enc(cast.Title) + "</title></head><body>"
                    + "<h1>" + Enc(cast.Title) + "</h1>"
                    + "<p>" + (cast.IsLive ? "Live now" : "Recorded") + " &middot; " + Enc(cast.Hall) + " &middot; "
                    + cast.From.ToString("dd MMM yyyy HH:mm", CultureInfo.InvariantCulture) + " - " + cast.To.ToString("HH:mm", CultureInfo.InvariantCulture) + "</p>"
                    + "<p>" + Enc(cast.Speakers) + "</p><p>" + Enc(cast.Description) + "</p></body></html>";
                return Results.Content(html, "text/html; charset=utf-8");
            });

            // Seeded documents of posts, built as PDFs.
            group.MapGet("Attachment/{id:int}", (int id, DataStore store) =>
            {
                var state = For(store);
                lock (state)
                {
                    var post = state.Posts.FirstOrDefault(p => p.WallId == id && p.AttachmentLines != null);
                    if (post == null)
                        return Results.NotFound();
                    return Results.File(SimplePdf.Build(System.IO.Path.GetFileNameWithoutExtension(post.AttachmentName), post.AttachmentLines), "application/pdf", post.AttachmentName);
                }
            });
        }

        private static bool IsModerator(State state, int user)
        {
            return state.Moderators.TryGetValue(Module, out var ids) && ids.Contains(user);
        }

        private static List<WallPost> Matching(State state, string title)
        {
            return state.Posts
                .Where(p => string.IsNullOrWhiteSpace(title) || (p.Title ?? "").IndexOf(title.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(p => p.PostDate).ThenByDescending(p => p.WallId).ToList();
        }

        private static List<PostAnswer> Feed(State state, DataStore store, HttpRequest request, int user, int pageIndex, string title)
        {
            return Matching(state, title).Skip((Math.Max(1, pageIndex) - 1) * PageSize).Take(PageSize)
                .Select(p => Answer(state, store, request, user, p)).ToList();
        }

        private static string AttachmentLink(HttpRequest request, WallPost post)
        {
            return post.AttachmentLines != null ? Common.BaseAddress(request) + "Wall/Attachment/" + post.WallId : Chat.Link(request, post.Attachment);
        }

        private static PostAnswer Answer(State state, DataStore store, HttpRequest request, int user, WallPost p)
        {
            var image = Chat.Link(request, p.Image);
            var link = AttachmentLink(request, p);
            return new PostAnswer
            {
                WallId = p.WallId,
                Title = p.Title,
                Description = p.Description,
                ImageLink = image,
                AttachmentLink = link,
                AttachmentName = link == null ? null : p.AttachmentName,
                PostedById = p.PostedById,
                PostedBy = NameOf(store, p.PostedById),
                PostDate = p.PostDate,
                LikeCount = p.LikedBy.Count,
                CommentCount = state.Comments.Count(c => c.PostId == p.WallId),
                IsLiked = p.LikedBy.Contains(user),
            };
        }

        private static CommentAnswer Answer(DataStore store, WallComment c)
        {
            return new CommentAnswer
            {
                CommentId = c.CommentId,
                PostId = c.PostId,
                Comment = c.Comment,
                CommentedBy = c.CommentedBy.ToString(),
                CommentedByName = NameOf(store, c.CommentedBy),
                CommentedOn = c.CommentedOn,
            };
        }

        private static string NameOf(DataStore store, int id)
        {
            var chat = ChatState.For(store);
            lock (chat)
            {
                return chat.NameOf(id);
            }
        }

        private static CastSession Live(DataStore store)
        {
            var state = For(store);
            lock (state)
            {
                return state.Casts.FirstOrDefault(c => c.IsLive);
            }
        }

        private static CastSession Cast(DataStore store, int castId)
        {
            var state = For(store);
            lock (state)
            {
                return state.Casts.FirstOrDefault(c => c.CastId == castId);
            }
        }
    }
}
