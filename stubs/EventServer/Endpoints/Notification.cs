// Stand-in for the event API's Notification controller: the notifications sent (data.json "Notifications"),
// newest first, paged, filtered by title.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EventServer.Models.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Notification
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Notification");

            // Title: search text (case-insensitive part of the title; empty = all). 1-based pages; past the end: [].
            group.MapPost("GetNotification", (DataStore store, NotificationInput input) =>
            {
                if (input.EventId != store.Event.EventId)
                    return Results.NotFound();
                List<SentNotification> sent;
                lock (store.Sync)
                {
                    sent = store.Area<List<SentNotification>>("Notifications") ?? new List<SentNotification>();
                }
                var search = input.Title?.Trim() ?? "";
                var rows = sent
                    .Where(n => search.Length == 0 || (n.Title ?? "").Contains(search, System.StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(n => n.SentAt).ThenByDescending(n => n.Id);
                return Results.Json(Event.Page(rows, input.PageIndex, input.PageSize)
                    .Select(n => new NotificationRow
                    {
                        Title = n.Title,
                        Notification = n.Notification,
                        SendTime = n.SentAt.ToString("dd MMM yyyy, hh:mm tt", CultureInfo.InvariantCulture),
                    })
                    .ToList());
            });
        }
    }
}
