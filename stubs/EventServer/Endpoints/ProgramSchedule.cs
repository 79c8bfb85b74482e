// Stand-in for the event API's ProgramSchedule controller: days and sessions with the caller's favourites,
// the favourite toggle, and the final / detailed programme files made from the programme.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class ProgramSchedule
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("ProgramSchedule");

            // The final programme's link when the event has one, else "" (the app then opens the list).
            group.MapGet("GetProgramSchedulepdf", (HttpRequest request, DataStore store, long EventId, bool? CallFromAPP) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                var programme = Load(store);
                return Results.Json(programme.FinalProgramme ? Common.BaseAddress(request) + "ProgramSchedule/Files/FinalProgramme.pdf" : "");
            });

            // Every day in date order; IsFavourite=True keeps only the caller's favourite sessions (days stay, maybe empty).
            group.MapGet("GetProgramSchedule", (HttpRequest request, DataStore store, long EventId, bool IsFavourite) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                var programme = Load(store);
                var marks = Marks.For(store);
                foreach (var day in programme.PSLists)
                {
                    day.ProgramScheduleListModels = day.ProgramScheduleListModels ?? new List<ProgrammeSession>();
                    day.ProgramScheduleListModels.ForEach(s => s.IsBookmarked = marks.Has(user.UserId, Marks.Session, s.Id));
                    if (IsFavourite)
                        day.ProgramScheduleListModels = day.ProgramScheduleListModels.Where(s => s.IsBookmarked).ToList();
                }
                return Results.Json(new ProgrammeAnswer
                {
                    PSLists = programme.PSLists,
                    AttachmentUrl = programme.DetailedProgramme && programme.PSLists.Count > 0 ? Common.BaseAddress(request) + "ProgramSchedule/Files/DetailedProgramme.pdf" : "",
                });
            });

            // Toggles the caller's favourite on the session; answers whether it is a favourite now.
            group.MapGet("SaveFavouriteBookMark", (HttpRequest request, DataStore store, long EventId, int ProgrammeSessionId) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                if (!Load(store).PSLists.Any(d => d.ProgramScheduleListModels?.Any(s => s.Id == ProgrammeSessionId) == true))
                    return Results.NotFound();
                return Results.Json(Marks.For(store).Toggle(user.UserId, Marks.Session, ProgrammeSessionId));
            });

            // The files, made from the programme when asked for (downloads carry no Token).
            group.MapGet("Files/FinalProgramme.pdf", (DataStore store) =>
            {
                var programme = Load(store);
                return programme.FinalProgramme
                    ? Results.File(SimplePdf.Build("Final programme - " + store.Event.Name, Lines(programme, false)), "application/pdf", "FinalProgramme.pdf")
                    : Results.NotFound();
            });

            group.MapGet("Files/DetailedProgramme.pdf", (DataStore store) =>
            {
                var programme = Load(store);
                return programme.DetailedProgramme && programme.PSLists.Count > 0
                    ? Results.File(SimplePdf.Build("Detailed programme - " + store.Event.Name, Lines(programme, true)), "application/pdf", "DetailedProgramme.pdf")
                    : Results.NotFound();
            });
        }

        // data.json "Programme", days in date order.
        private static Programme Load(DataStore store)
        {
            Programme programme;
            lock (store.Sync)
            {
                programme = store.Area<Programme>("Programme") ?? new Programme();
            }
            programme.PSLists = (programme.PSLists ?? new List<ProgrammeDay>()).OrderBy(d => d.ProgramDate).ToList();
            return programme;
        }

        // Day by day, each session's time, hall and title; detailed adds descriptions and the design data.
        private static IEnumerable<string> Lines(Programme programme, bool detailed)
        {
            foreach (var day in programme.PSLists)
            {
                yield return day.ProgramDate.ToString("dddd, dd MMMM yyyy", CultureInfo.InvariantCulture);
                var sessions = day.ProgramScheduleListModels ?? new List<ProgrammeSession>();
                if (sessions.Count == 0)
                    yield return "   No sessions.";
                foreach (var session in sessions)
                {
                    yield return "   " + string.Join("  |  ", new[] { session.Time, session.HallName, session.Title }.Where(s => !string.IsNullOrEmpty(s)));
                    if (!detailed)
                        continue;
                    if (!string.IsNullOrEmpty(session.Description))
                        yield return "      " + session.Description;
                    if (session.DesignData != null)
                    {
                        foreach (var line in DesignLines(session))
                            yield return "      " + line;
                    }
                }
                yield return "";
            }
        }

        private static IEnumerable<string> DesignLines(ProgrammeSession session)
        {
            var data = session.DesignData;
            string Text(System.Text.Json.Nodes.JsonNode node, string key) => node?[key]?.ToString();
            switch (session.DesignType)
            {
                case 1:
                    if (Text(data, "Time") != null)
                        yield return Text(data, "Time");
                    foreach (var remark in data["Remarks"]?.AsArray() ?? new System.Text.Json.Nodes.JsonArray())
                        yield return "- " + remark;
                    break;
                case 2:
                    if (Text(data, "Title") != null)
                        yield return Text(data, "Title");
                    foreach (var person in data["People"]?.AsArray() ?? new System.Text.Json.Nodes.JsonArray())
                        yield return "- " + string.Join(", ", new[] { Text(person, "Name"), Text(person, "Designation"), Text(person, "Company") }.Where(s => !string.IsNullOrEmpty(s)));
                    break;
                default:
                    yield return string.Join(", ", new[] { Text(data, "Time"), Text(data, "Remarks"), Text(data, "Name"), Text(data, "Designation"), Text(data, "Company") }.Where(s => !string.IsNullOrEmpty(s)));
                    break;
            }
        }
    }
}
