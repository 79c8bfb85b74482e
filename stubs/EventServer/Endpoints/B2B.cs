// Stand-in for the event API's B2B controller: the caller's dashboard, meeting days, free slots and venues, storing
// requests, confirming / cancelling / rescheduling them, the caller's meetings by status, the coordinators'
// messages and the caller's schedule (list and PDF). The caller is the delegate of the Token's user ("Users"[].RegId).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EventServer.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class B2B
    {
        // The app's MeetingStatusType (number and name), its dashboard text and colour, in dashboard order.
        private static readonly (int Type, string Name, string Text, string Color)[] Statuses =
        {
            (3, "Pending", "Awaiting your approval", "#1E88E5"),
            (0, "SentRequest", "Pending for approval", "#FF9000"),
            (1, "Accepted", "Scheduled meetings", "#00BB8D"),
            (2, "Rejected", "Cancel meetings", "#A50E15"),
        };

        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("B2B");

            group.MapGet("GetDashBoard", (HttpRequest request, DataStore store, long EventId) =>
            {
                var error = Check(request, store, EventId, out var me);
                if (error != null)
                    return error;
                var book = Meetings.For(store);
                List<B2BStatusTile> tiles;
                lock (book.Sync)
                {
                    tiles = Statuses.Select(s => new B2BStatusTile
                    {
                        StatusType = s.Type,
                        Text = s.Text,
                        Count = book.Requests.Count(m => InStatus(m, s.Type, me.RegId)).ToString(),
                        CountColor = s.Color,
                    }).ToList();
                }
                return Results.Json(new B2BDashBoard
                {
                    DelegateType = DelegateDirectory.Types(store).FirstOrDefault(t => t.TabId == me.ParticipantTypeId)?.RegType ?? "",
                    Visibility = !me.IsNotAvailableForMeeting,
                    EmailCount = MessagesFor(book, me.RegId).Count,
                    Cordinators = book.Data.Coordinators.Select(c => new B2BCoordinator
                    {
                        Name = c.Name,
                        Mobile = c.Mobile,
                        Email = c.Email,
                        Image = DelegateDirectory.PhotoLink(request, c.Image),
                    }).ToList(),
                    MeetingStatus = tiles,
                });
            });

            // The event's days.
            group.MapGet("GetMeetingRequestDates", (HttpRequest request, DataStore store, long EventId) =>
            {
                var error = Check(request, store, EventId, out _);
                if (error != null)
                    return error;
                var days = new List<B2BMeetingDate>();
                for (var day = store.Event.FromDate.Date; day <= store.Event.ToDate.Date; day = day.AddDays(1))
                    days.Add(new B2BMeetingDate { Date = day });
                return Results.Json(new B2BMeetingDates { MeetingRequestDates = days });
            });

            // Slots of that day in which neither the caller nor RegId has an open request and a venue is free.
            group.MapGet("GetSlots", (HttpRequest request, DataStore store, long EventId, DateTime Date, int RegId) =>
            {
                var error = Check(request, store, EventId, out var me);
                if (error != null)
                    return error;
                var other = DelegateDirectory.Find(store, RegId);
                if (other == null)
                    return Results.NotFound();
                var book = Meetings.For(store);
                List<B2BSlot> free;
                lock (book.Sync)
                {
                    free = book.Data.Slots
                        .Where(s => s.SlotDate.Date == Date.Date && !book.Busy(me.RegId, s.SlotId) && !book.Busy(other.RegId, s.SlotId) && book.FreeVenues(s.SlotId).Count > 0)
                        .OrderBy(s => book.Start(s.SlotId))
                        .ToList();
                }
                return Results.Json(new B2BSlots { IsAvailable = free.Count > 0, MeetingSlotModel = free });
            });

            // Venues not held by an open request in that slot.
            group.MapGet("GetVenue", (HttpRequest request, DataStore store, long EventId, DateTime Date, long SlotId) =>
            {
                var error = Check(request, store, EventId, out _);
                if (error != null)
                    return error;
                var book = Meetings.For(store);
                var slot = book.Slot(SlotId);
                List<B2BVenue> venues;
                lock (book.Sync)
                {
                    venues = slot == null || slot.SlotDate.Date != Date.Date ? new List<B2BVenue>() : book.FreeVenues(SlotId);
                }
                return Results.Json(new B2BVenues { IsAvailable = venues.Count > 0, MeetingVenueModel = venues });
            });

            // Stores a Pending request from the caller to RegId (VenueId 0: the first free venue). IsReschedule: closes
            // the caller's open request MeetingId with RegId first.
            group.MapPost("SaveB2BMeeting", (HttpRequest request, DataStore store, B2BSaveInput input) =>
            {
                var error = Check(request, store, input.EventId, out var me);
                if (error != null)
                    return error;
                var other = DelegateDirectory.Find(store, input.RegId);
                if (other == null)
                    return Fail("Delegate not found.");
                if (other.RegId == me.RegId)
                    return Fail("You cannot send a meeting request to yourself.");
                if (other.IsNotAvailableForMeeting)
                    return Fail(other.Name + " is not available for B2B meetings.");
                if (string.IsNullOrWhiteSpace(input.Agenda))
                    return Fail("Please enter meeting agenda.");
                var book = Meetings.For(store);
                var slot = book.Slot(input.SlotId);
                if (slot == null || slot.SlotDate.Date != input.MeetingDate.Date)
                    return Fail("Please select a time slot of the chosen date.");
                lock (book.Sync)
                {
                    B2BMeeting old = null;
                    if (input.IsReschedule)
                    {
                        old = book.Requests.FirstOrDefault(m => m.Id == input.MeetingId);
                        if (old == null || !Meetings.IsOpen(old) || !Meetings.IsParty(old, me.RegId) || Meetings.Other(old, me.RegId) != other.RegId)
                            return Fail("The meeting to reschedule was not found or is already closed.");
                    }
                    var replaced = old?.Id ?? 0;
                    var existing = book.OpenBetween(me.RegId, other.RegId, replaced);
                    if (existing != null)
                        return Fail("You already have a meeting request with " + other.Name + " (" + book.When(existing.SlotId) + ").");
                    if (book.Busy(me.RegId, slot.SlotId, replaced))
                        return Fail("You already have a meeting at " + book.When(slot.SlotId) + ". Please select another time.");
                    if (book.Busy(other.RegId, slot.SlotId, replaced))
                        return Fail(other.Name + " is not free at " + book.When(slot.SlotId) + ". Please select another time.");
                    var venues = book.FreeVenues(slot.SlotId, replaced);
                    var venue = input.VenueId == 0 ? venues.FirstOrDefault() : venues.FirstOrDefault(v => v.VenueId == input.VenueId);
                    if (venue == null)
                        return Fail("No venue is free at " + book.When(slot.SlotId) + ". Please select another time.");
                    if (old != null)
                    {
                        old.Status = Meetings.Rejected;
                        old.Reason = "Rescheduled to " + book.When(slot.SlotId);
                        old.ClosedBy = me.RegId;
                    }
                    var requestDate = input.RequestDate == default ? DateTime.Today : input.RequestDate.DateTime;
                    book.Add(me.RegId, other.RegId, slot.SlotId, venue.VenueId, input.Agenda.Trim(), requestDate);
                    return Results.Json(new B2BResult
                    {
                        ReturnStatus = true,
                        Message = (old != null ? "Meeting rescheduled. " : "") + "Meeting request sent to " + other.Name + " for " + book.When(slot.SlotId) + " at " + venue.Venue + ".",
                    });
                }
            });

            // Confirm: the receiver accepts a Pending request. Cancel (reason required): either party closes a Pending or
            // Accepted one.
            group.MapPost("UpdateMeetingStatus", (HttpRequest request, DataStore store, B2BStatusInput input) =>
            {
                var error = Check(request, store, input.EventId, out var me);
                if (error != null)
                    return error;
                var book = Meetings.For(store);
                var people = DelegateDirectory.All(store);
                lock (book.Sync)
                {
                    var meeting = book.Requests.FirstOrDefault(m => m.Id == input.MeetingId);
                    if (meeting == null || !Meetings.IsParty(meeting, me.RegId))
                        return Fail("Meeting request not found.");
                    var otherName = people.FirstOrDefault(d => d.RegId == Meetings.Other(meeting, me.RegId))?.Name ?? "";
                    var reason = input.Reason?.Trim() ?? "";
                    if (string.Equals(input.Action, "Confirm", StringComparison.OrdinalIgnoreCase))
                    {
                        if (meeting.Status != Meetings.Pending || meeting.ToRegId != me.RegId)
                            return Fail("Only a pending request sent to you can be confirmed.");
                        meeting.Status = Meetings.Accepted;
                        meeting.Reason = reason;
                        meeting.ClosedBy = me.RegId;
                        return Results.Json(new B2BResult
                        {
                            ReturnStatus = true,
                            Message = "Meeting with " + otherName + " confirmed for " + book.When(meeting.SlotId) + " at " + book.VenueName(meeting.VenueId) + ".",
                        });
                    }
                    if (string.Equals(input.Action, "Cancel", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!Meetings.IsOpen(meeting))
                            return Fail("This meeting is already cancelled.");
                        if (reason.Length == 0)
                            return Fail("Please enter reason.");
                        meeting.Status = Meetings.Rejected;
                        meeting.Reason = reason;
                        meeting.ClosedBy = me.RegId;
                        return Results.Json(new B2BResult { ReturnStatus = true, Message = "Meeting with " + otherName + " cancelled." });
                    }
                    return Fail("Unknown action " + input.Action + ".");
                }
            });

            // StatusType: SentRequest, Accepted, Rejected, Pending (or their numbers). By meeting time; unpaged.
            group.MapGet("GetMeetingList", (HttpRequest request, DataStore store, long EventId, string StatusType) =>
            {
                var error = Check(request, store, EventId, out var me);
                if (error != null)
                    return error;
                var status = Statuses.FirstOrDefault(s => string.Equals(s.Name, StatusType?.Trim(), StringComparison.OrdinalIgnoreCase) || s.Type.ToString() == StatusType?.Trim());
                if (status.Name == null)
                    return Results.BadRequest();
                var book = Meetings.For(store);
                var people = DelegateDirectory.All(store);
                List<B2BMeetingRow> rows;
                lock (book.Sync)
                {
                    rows = book.Requests
                        .Where(m => InStatus(m, status.Type, me.RegId))
                        .OrderBy(m => book.Start(m)).ThenBy(m => m.Id)
                        .Select(m =>
                        {
                            var other = people.FirstOrDefault(d => d.RegId == Meetings.Other(m, me.RegId)) ?? new DelegateRecord { RegId = Meetings.Other(m, me.RegId) };
                            return new B2BMeetingRow
                            {
                                Meeting_req_id = m.Id,
                                Id = other.RegId.ToString(),
                                FullName = other.Name,
                                Designation = other.Designation,
                                Company = other.CompanyName,
                                Country = other.Country,
                                Image = DelegateDirectory.PhotoLink(request, other.FullPathPhoto),
                                Mobile = other.IsMobileVisible ? other.Mobile : "",
                                IsMobileVisible = other.IsMobileVisible && !string.IsNullOrEmpty(other.Mobile),
                                SentOn = book.When(m.SlotId),
                                Venue = book.VenueName(m.VenueId),
                                MeetingObjective = m.Agenda,
                                Reason = string.IsNullOrEmpty(m.Reason) ? "" : m.Reason + " (by " + (m.ClosedBy == me.RegId ? "you" : people.FirstOrDefault(d => d.RegId == m.ClosedBy)?.Name) + ")",
                                IsVenueOccupied = false,
                                VenueOccupiedText = "",
                                // Confirm: the receiver of a pending request; Cancel: any open request; Reschedule: received or scheduled.
                                IsVenueOccupiedReal = status.Type == 3,
                                Reject = status.Type != 2,
                                Reschedule = status.Type == 3 || status.Type == 1,
                            };
                        })
                        .ToList();
                }
                return Results.Json(new B2BMeetingList { BaseDelegateModel = rows });
            });

            // The caller's coordinator messages, newest first, 1-based pages.
            group.MapGet("GetEmailSmsList", (HttpRequest request, DataStore store, long EventId, int PageIndex, int? PageSize) =>
            {
                var error = Check(request, store, EventId, out var me);
                if (error != null)
                    return error;
                var size = PageSize > 0 ? PageSize.Value : 10;
                return Results.Json(MessagesFor(Meetings.For(store), me.RegId)
                    .Skip((Math.Max(PageIndex, 1) - 1) * size).Take(size)
                    .Select(m => new B2BMessageRow
                    {
                        Subject = m.Subject,
                        Description = m.Description,
                        PostedBy = m.PostedBy,
                        PostedOn = m.PostedOn.ToString("dd MMM yyyy hh:mm tt", CultureInfo.InvariantCulture),
                    })
                    .ToList());
            });

            // The caller's scheduled meetings by day (days and times ascending).
            group.MapGet("GetMySchedule", (HttpRequest request, DataStore store, long EventId) =>
            {
                var error = Check(request, store, EventId, out var me);
                if (error != null)
                    return error;
                return Results.Json(new B2BSchedule { ScheduleListModels = Schedule(store, me) });
            });

            // A PDF of the caller's scheduled meetings; "" when he has none.
            group.MapGet("GetMySchedulePdf", (HttpRequest request, DataStore store, long EventId) =>
            {
                var error = Check(request, store, EventId, out var me);
                if (error != null)
                    return error;
                var days = Schedule(store, me);
                if (days.Count == 0)
                    return Results.Json("");
                var lines = new List<string>();
                foreach (var day in days)
                {
                    lines.Add(day.ProposedDate.ToString("dddd, dd MMMM yyyy", CultureInfo.InvariantCulture));
                    foreach (var item in day.ScheduleDatas)
                    {
                        lines.Add("   " + item.ScheduleTime + " - " + item.Venue);
                        lines.Add("   " + string.Join(", ", new[] { item.Name, item.Designation, item.CompanyName, item.IsMobileVisible ? item.Mobile : null }.Where(s => !string.IsNullOrEmpty(s))));
                        lines.Add("");
                    }
                }
                var pdf = SimplePdf.Build("My B2B schedule - " + me.Name + " - " + store.Event.Name, lines);
                return Results.Json(Files.Publish(store, request, "MySchedule.pdf", pdf));
            });
        }

        // Logged in, the event, and the user is a delegate; else the error to answer.
        private static IResult Check(HttpRequest request, DataStore store, long eventId, out DelegateRecord me)
        {
            me = null;
            var user = Marks.Caller(request, store);
            if (user == null)
                return Results.Unauthorized();
            if (eventId != store.Event.EventId)
                return Results.NotFound();
            me = DelegateDirectory.Of(store, user);
            return me == null ? Results.NotFound() : null;
        }

        private static IResult Fail(string message)
        {
            return Results.Json(new B2BResult { ReturnStatus = false, Message = message });
        }

        // The request is in that status as seen by delegate regId.
        private static bool InStatus(B2BMeeting m, int type, int regId)
        {
            switch (type)
            {
                case 0: return m.Status == Meetings.Pending && m.FromRegId == regId;
                case 1: return m.Status == Meetings.Accepted && Meetings.IsParty(m, regId);
                case 2: return m.Status == Meetings.Rejected && Meetings.IsParty(m, regId);
                case 3: return m.Status == Meetings.Pending && m.ToRegId == regId;
                default: return false;
            }
        }

        // Messages for everyone or naming the delegate, newest first.
        private static List<CoordinatorMessage> MessagesFor(Meetings book, int regId)
        {
            return book.Data.Messages
                .Where(m => m.RegIds == null || m.RegIds.Count == 0 || m.RegIds.Contains(regId))
                .OrderByDescending(m => m.PostedOn).ThenByDescending(m => m.Id)
                .ToList();
        }

        private static List<B2BScheduleDay> Schedule(DataStore store, DelegateRecord me)
        {
            var book = Meetings.For(store);
            var people = DelegateDirectory.All(store);
            lock (book.Sync)
            {
                return book.Requests
                    .Where(m => m.Status == Meetings.Accepted && Meetings.IsParty(m, me.RegId) && book.Slot(m.SlotId) != null)
                    .OrderBy(m => book.Start(m)).ThenBy(m => m.Id)
                    .GroupBy(m => book.Slot(m.SlotId).SlotDate.Date)
                    .Select(g => new B2BScheduleDay
                    {
                        ProposedDate = g.Key,
                        ScheduleDatas = g.Select(m =>
                        {
                            var slot = book.Slot(m.SlotId);
                            var other = people.FirstOrDefault(d => d.RegId == Meetings.Other(m, me.RegId)) ?? new DelegateRecord();
                            return new B2BScheduleItem
                            {
                                ScheduleTime = slot.TimeFrom + " to " + slot.TimeTo,
                                Name = other.Name,
                                Designation = other.Designation,
                                Mobile = other.IsMobileVisible ? other.Mobile : "",
                                IsMobileVisible = other.IsMobileVisible && !string.IsNullOrEmpty(other.Mobile),
                                CompanyName = other.CompanyName,
                                Venue = book.VenueName(m.VenueId),
                            };
                        }).ToList(),
                    })
                    .ToList();
            }
        }
    }
}
