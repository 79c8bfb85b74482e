// Stand-in for the event API's Attendance controller, the part the delegate list calls: a delegate's recorded
// check-in and check-out times (AttendanceLog).
using System.Globalization;
using System.Linq;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class AttendanceTimes
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            // UserId: the delegate's RegId. Oldest first; [] when none.
            app.MapGet("Attendance/GetMeetingAttendanceTime", (HttpRequest request, DataStore store, int UserId) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                if (DelegateDirectory.Find(store, UserId) == null)
                    return Results.NotFound();
                return Results.Json(AttendanceLog.For(store).Records()
                    .Where(r => r.RegId == UserId)
                    .Select(r => new MeetingTime
                    {
                        Date = r.Time.ToString("dd MMMM yyyy", CultureInfo.InvariantCulture),
                        Time = (r.AttendanceStatus ? "Entry " : "Exit ") + r.Time.ToString("hh:mm tt", CultureInfo.InvariantCulture),
                    })
                    .ToList());
            });
        }
    }
}
