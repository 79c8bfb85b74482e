// Stand-in for the event API's B2BDelegate controller: the paged delegate list of one tab (search, bookmarked only,
// or a day's attendees).
using System;
using System.Linq;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class B2BDelegate
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("B2BDelegate");

            // Name, Country and Sector carry the same search text. AttedanceType true: only the delegates who entered on
            // EventDate ("10 Mar 2025"), no bookmark filter. Pages are 1-based; ListCount counts every matching row.
            group.MapPost("GetB2BDelegateList", (HttpRequest request, DataStore store, DelegateListInput input) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (input.EventId != store.Event.EventId)
                    return Results.NotFound();
                var attendance = input.AttedanceType == true;
                var day = attendance ? AttendanceLog.ParseDay(input.EventDate) : null;
                var attending = day == null ? new int[0] : AttendanceLog.For(store).AttendingOn(day.Value);
                var marks = Marks.For(store);

                var matching = DelegateDirectory.All(store)
                    .Where(d => d.ParticipantTypeId == input.ParticipantTypeId)
                    .Where(d => DelegateDirectory.Matches(d, input.Name, input.Country, input.Sector))
                    .Where(d => attendance ? attending.Contains(d.RegId) : !input.IsShortList || marks.Has(user.UserId, Marks.Delegate, d.RegId))
                    .ToList();
                var size = input.PageSize > 0 ? (int)input.PageSize : 10;
                var page = (int)Math.Max(input.PageIndex, 1);
                return Results.Json(new DelegateListAnswer
                {
                    B2BdelegateModelApp = matching.Skip((page - 1) * size).Take(size)
                        .Select(d => DelegateDirectory.Row(store, request, d, user, day))
                        .ToList(),
                    ListCount = matching.Count,
                });
            });
        }
    }
}
