// Stand-in for the event API's B2B meeting book: slots, venues, coordinators and messages of data.json "B2B", and the
// meeting requests (seeded from "B2B"."Meetings", then every request and decision stored by B2B/*), in memory,
// one book per server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using EventServer.Models;

namespace EventServer
{
    public class Meetings
    {
        public const string Pending = "Pending";
        public const string Accepted = "Accepted";
        public const string Rejected = "Rejected";

        private static readonly ConditionalWeakTable<DataStore, Meetings> all = new ConditionalWeakTable<DataStore, Meetings>();

        // Lock this while reading or changing Requests.
        public object Sync { get; } = new object();

        public B2BData Data { get; }
        public List<B2BMeeting> Requests { get; }

        private Meetings(DataStore store)
        {
            lock (store.Sync)
            {
                Data = store.Area<B2BData>("B2B") ?? new B2BData();
            }
            Requests = Data.Meetings ?? new List<B2BMeeting>();
        }

        public static Meetings For(DataStore store)
        {
            return all.GetValue(store, s => new Meetings(s));
        }

        public static bool IsOpen(B2BMeeting m)
        {
            return m.Status == Pending || m.Status == Accepted;
        }

        public static bool IsParty(B2BMeeting m, int regId)
        {
            return m.FromRegId == regId || m.ToRegId == regId;
        }

        public static int Other(B2BMeeting m, int regId)
        {
            return m.FromRegId == regId ? m.ToRegId : m.FromRegId;
        }

        public B2BSlot Slot(long slotId)
        {
            return Data.Slots.FirstOrDefault(s => s.SlotId == slotId);
        }

        public B2BVenue Venue(long venueId)
        {
            return Data.Venues.FirstOrDefault(v => v.VenueId == venueId);
        }

        // Call under Sync. The open request between the two delegates (except one), or null.
        public B2BMeeting OpenBetween(int a, int b, int exceptId = 0)
        {
            return Requests.LastOrDefault(m => m.Id != exceptId && IsOpen(m) && IsParty(m, a) && IsParty(m, b));
        }

        // Call under Sync. The delegate has an open request in that slot (except one).
        public bool Busy(int regId, long slotId, int exceptId = 0)
        {
            return Requests.Any(m => m.Id != exceptId && IsOpen(m) && m.SlotId == slotId && IsParty(m, regId));
        }

        // Call under Sync. Venues not held by an open request in that slot (except one).
        public List<B2BVenue> FreeVenues(long slotId, int exceptId = 0)
        {
            return Data.Venues.Where(v => !Requests.Any(m => m.Id != exceptId && IsOpen(m) && m.SlotId == slotId && m.VenueId == v.VenueId)).ToList();
        }

        // Call under Sync. Stores a new Pending request.
        public B2BMeeting Add(int fromRegId, int toRegId, long slotId, long venueId, string agenda, DateTime requestDate)
        {
            var meeting = new B2BMeeting
            {
                Id = Requests.Count == 0 ? 1 : Requests.Max(m => m.Id) + 1,
                FromRegId = fromRegId,
                ToRegId = toRegId,
                SlotId = slotId,
                VenueId = venueId,
                Agenda = agenda,
                Status = Pending,
                Reason = "",
                RequestDate = requestDate,
            };
            Requests.Add(meeting);
            return meeting;
        }

        // Start of the meeting, for ordering.
        public DateTime Start(B2BMeeting m)
        {
            return Start(m.SlotId);
        }

        public DateTime Start(long slotId)
        {
            var slot = Slot(slotId);
            if (slot == null)
                return DateTime.MinValue;
            return DateTime.TryParseExact(slot.TimeFrom, "hh:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time)
                ? slot.SlotDate.Date + time.TimeOfDay
                : slot.SlotDate.Date;
        }

        // "11 March 2025, 09:30 AM to 10:00 AM".
        public string When(long slotId)
        {
            var slot = Slot(slotId);
            return slot == null ? "" : slot.SlotDate.ToString("dd MMMM yyyy", CultureInfo.InvariantCulture) + ", " + slot.TimeFrom + " to " + slot.TimeTo;
        }

        public string VenueName(long venueId)
        {
            return Venue(venueId)?.Venue ?? "";
        }
    }
}
