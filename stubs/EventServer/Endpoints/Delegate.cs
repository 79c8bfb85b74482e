// Stand-in for the event API's Delegate controller: the participant-type tabs and download buttons, a delegate's
// profile, the bookmark toggle shared by delegates and projects, and a PDF of the delegates asked for.
using System;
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

            // The tabs in display order and the two download buttons every tab shows.
            group.MapGet("GetDelegateTabDetail", (HttpRequest request, DataStore store, long EventId) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                return Results.Json(new DelegateTabs { tabList = DelegateDirectory.Types(store), buttonList = DelegateDirectory.Buttons(store) });
            });

            // One delegate with the caller's flags; unknown RegId: 404.
            group.MapGet("GetDelegateProfile", (HttpRequest request, DataStore store, long EventId, int RegId) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                var person = DelegateDirectory.Find(store, RegId);
                if (person == null)
                    return Results.NotFound();
                return Results.Json(DelegateDirectory.Row(store, request, person, user, null));
            });

            // RegIds: the ids asked for, or "All" then the ids left out of the tab's delegates matching SearchText.
            // CallFor "" a list, "Profile" the full profiles. Answers the file's link, or "" when no delegate is left.
            group.MapPost("DownloadDelegateDataPdf", (HttpRequest request, DataStore store, DelegatePdfInput input) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (Text(input.EventId) != store.Event.EventId.ToString())
                    return Results.NotFound();
                var type = DelegateDirectory.Types(store).FirstOrDefault(t => t.TabId.ToString() == Text(input.ParticipantTypeId));
                if (type == null)
                    return Results.NotFound();
                var asked = input.RegIds ?? new string[0];
                var all = asked.Any(x => string.Equals(x, "All", StringComparison.OrdinalIgnoreCase));
                var ids = asked.Where(x => !string.Equals(x, "All", StringComparison.OrdinalIgnoreCase)).Select(x => x?.Trim()).ToList();
                var chosen = DelegateDirectory.All(store)
                    .Where(d => d.ParticipantTypeId == type.TabId)
                    .Where(d => all ? DelegateDirectory.Matches(d, input.SearchText) && !ids.Contains(d.RegId.ToString()) : ids.Contains(d.RegId.ToString()))
                    .ToList();
                if (chosen.Count == 0)
                    return Results.Json("");

                var profiles = string.Equals(input.CallFor, "Profile", StringComparison.OrdinalIgnoreCase);
                var lines = new List<string>();
                var number = 0;
                foreach (var d in chosen)
                {
                    number++;
                    var company = string.Join(", ", new[] { d.Designation, d.CompanyName, d.Country }.Where(s => !string.IsNullOrEmpty(s)));
                    lines.Add(number + ". " + d.Name + (company.Length > 0 ? " - " + company : ""));
                    if (!profiles)
                        continue;
                    var contact = string.Join(", ", new[] { d.IsMobileVisible ? d.Mobile : null, d.Email }.Where(s => !string.IsNullOrEmpty(s)));
                    if (contact.Length > 0)
                        lines.Add("   Contact: " + contact);
                    var sector = string.Join(" / ", new[] { d.IndustryMainSector, d.Industry }.Where(s => !string.IsNullOrEmpty(s)));
                    if (sector.Length > 0)
                        lines.Add("   Industry/Sector: " + sector);
                    if (!string.IsNullOrEmpty(d.PersonalProfile))
                        lines.Add("   Personal profile: " + d.PersonalProfile);
                    if (!string.IsNullOrEmpty(d.CompanyProfile))
                        lines.Add("   Company profile: " + d.CompanyProfile);
                    if (!string.IsNullOrEmpty(d.MeetingObjective))
                        lines.Add("   Meeting objective: " + d.MeetingObjective);
                    lines.Add("");
                }
                var title = type.DisplayName + (profiles ? " - profiles" : " - list") + " - " + store.Event.Name + " (" + chosen.Count + ")";
                var pdf = SimplePdf.Build(title, lines);
                return Results.Json(Files.Publish(store, request, (profiles ? "DelegateProfiles" : "DelegateList") + ".pdf", pdf));
            });
        }

        // A JSON number or string as text.
        private static string Text(JsonElement value)
        {
            return value.ValueKind == JsonValueKind.String ? value.GetString()?.Trim() : value.ToString();
        }
    }
}
