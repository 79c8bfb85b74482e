// Stand-in for the event API's Delegate controller. Here: the bookmark toggle shared by delegates and projects.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Delegate
    {
        // Body of BookMarkDelegate: EventId comes as a JSON string ("1") from the app.
        public class BookMarkInput
        {
            public JsonElement EventId { get; set; }
            public int RegId { get; set; }
            public int ProjectId { get; set; }
            public int IsBookMark { get; set; }
        }

        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Delegate");

            // IsBookMark 1 sets, 0 clears the caller's bookmark of delegate RegId, or with RegId 0 of project ProjectId.
            group.MapPost("BookMarkDelegate", (HttpRequest request, DataStore store, BookMarkInput input) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (input.EventId.ToString() != store.Event.EventId.ToString())
                    return Results.NotFound();
                var marks = Marks.For(store);
                if (input.RegId > 0)
                {
                    marks.Set(user.UserId, Marks.Delegate, input.RegId, input.IsBookMark == 1);
                    return Results.Json(true);
                }
                bool known;
                lock (store.Sync)
                {
                    known = (store.Area<List<Project>>("Projects") ?? new List<Project>()).Any(p => p.ProjectId == input.ProjectId);
                }
                if (!known)
                    return Results.NotFound();
                marks.Set(user.UserId, Marks.Project, input.ProjectId, input.IsBookMark == 1);
                return Results.Json(true);
            });
        }
    }
}
