// Stand-in for the event API's Attendance controller: the attendance desk's tiles, a scanned delegate's profile
// and state, saving an entry/exit (AttendanceLog), and the paged attendance list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Attendance
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Attendance");

            // The tiles as in data.json: ButtonId 4 the QR scan, the others the event days.
            group.MapGet("GetAttendanceButtonDetails", (HttpRequest request, DataStore store, long EventId, int? Type) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                lock (store.Sync)
                {
                    return Results.Json(store.Area<AttendanceData>("Attendance")?.Buttons ?? new List<AttendanceTile>());
                }
            });

            // UserId: the delegate's RegId read from his QR code. Unknown delegate: Name "".
            group.MapGet("GetDelegateAttendanceProfile", (HttpRequest request, DataStore store, long EventId, int UserId, int? ScanFor) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                var person = FindDelegate(store, UserId);
                if (person == null)
                    return Results.Json(new AttendanceProfile { Name = "", IsExit = 1, Alert = "No delegate with id " + UserId + "." });
                var name = Text(person, "Name");
                var last = LastToday(store, UserId, ScanFor ?? 1);
                var state = last == null ? 0 : last.AttendanceStatus ? 2 : 1;
                return Results.Json(new AttendanceProfile
                {
                    Name = name,
                    ProfilePicture = DelegateDirectory.PhotoLink(request, Text(person, "FullPathPhoto")),
                    Designation = Text(person, "Designation"),
                    CompanyName = Text(person, "CompanyName"),
                    Email = Text(person, "Email"),
                    IsExit = state,
                    Alert = state == 0 ? "Mark entry for " + name + "?"
                        : state == 2 ? name + " entered at " + last.Time.ToString("hh:mm tt", CultureInfo.InvariantCulture) + ". Mark exit?"
                        : name + " has already entered and left today.",
                });
            });

            // AttendanceStatus true = entry, false = exit; one entry then one exit per delegate a day.
            group.MapPost("SaveAttendance", (HttpRequest request, DataStore store, AttendanceInput input) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                if (input.EventId != store.Event.EventId)
                    return Results.NotFound();
                var person = FindDelegate(store, input.UserId);
                if (person == null)
                    return Results.Json(new AttendanceResult { Status = false, Message = "No delegate with id " + input.UserId + "." });
                var name = Text(person, "Name");
                var log = AttendanceLog.For(store);
                lock (log)
                {
                    var last = LastToday(store, input.UserId, input.ScanFor);
                    if (input.AttendanceStatus && last != null)
                        return Results.Json(new AttendanceResult { Status = false, Message = "Entry of " + name + " is already marked today." });
                    if (!input.AttendanceStatus && (last == null || !last.AttendanceStatus))
                        return Results.Json(new AttendanceResult { Status = false, Message = name + " has no open entry today." });
                    var record = log.Add(input.UserId, name, input.AttendanceStatus, input.ScanFor, DateTime.Now);
                    return Results.Json(new AttendanceResult
                    {
                        Status = true,
                        Message = (input.AttendanceStatus ? "Entry" : "Exit") + " marked for " + name + " at " + record.Time.ToString("hh:mm tt", CultureInfo.InvariantCulture) + ".",
                    });
                }
            });

            // The attendance records, newest first, 1-based pages.
            group.MapGet("GetMeetingAttendanceList", (HttpRequest request, DataStore store, long EventId, int PageIndex, int? PageSize) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                var size = PageSize ?? 10;
                var rows = AttendanceLog.For(store).Records()
                    .OrderByDescending(r => r.Time).ThenByDescending(r => r.Id)
                    .Skip((Math.Max(PageIndex, 1) - 1) * size).Take(size)
                    .Select(r => new MeetingAttendanceRow
                    {
                        Id = r.Id,
                        Name = r.Name,
                        Time = r.Time.ToString("dd MMM yyyy hh:mm tt", CultureInfo.InvariantCulture) + (r.AttendanceStatus ? ", entry" : ", exit"),
                    })
                    .ToList();
                return Results.Json(rows);
            });
        }

        /// <summary>
        /// The delegate (data.json "Delegates", an array of the app's DelegatesModel fields: RegId, Name, Designation,
        /// CompanyName, FullPathPhoto, Email) with that RegId, or null.
        /// </summary>
        public static JsonObject FindDelegate(DataStore store, int regId)
        {
            lock (store.Sync)
            {
                var found = (store.Data["Delegates"] as JsonArray)?.OfType<JsonObject>()
                    .FirstOrDefault(d => d["RegId"] != null && d["RegId"].ToString() == regId.ToString());
                return (JsonObject)found?.DeepClone();
            }
        }

        private static string Text(JsonObject node, string key)
        {
            return node[key]?.ToString();
        }

        // The delegate's last record of today for that desk, or null.
        private static AttendanceRecord LastToday(DataStore store, int regId, int scanFor)
        {
            return AttendanceLog.For(store).Records().LastOrDefault(r => r.RegId == regId && r.ScanFor == scanFor && r.Time.Date == DateTime.Today);
        }
    }
}
