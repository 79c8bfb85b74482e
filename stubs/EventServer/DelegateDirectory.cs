// Stand-in for the event API's delegate register: data.json "ParticipantTypes", "DelegateDownloadButtons" and
// "Delegates", the link of a user to his delegate entry ("Users"[].RegId), and a delegate as the caller sees it
// (bookmark, meeting request state, attendance, project count).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using EventServer.Models;
using Microsoft.AspNetCore.Http;

namespace EventServer
{
    public static class DelegateDirectory
    {
        public static List<ParticipantType> Types(DataStore store)
        {
            lock (store.Sync)
            {
                return store.Area<List<ParticipantType>>("ParticipantTypes") ?? new List<ParticipantType>();
            }
        }

        public static List<DelegateButton> Buttons(DataStore store)
        {
            lock (store.Sync)
            {
                return store.Area<List<DelegateButton>>("DelegateDownloadButtons") ?? new List<DelegateButton>();
            }
        }

        // Every delegate, by name.
        public static List<DelegateRecord> All(DataStore store)
        {
            List<DelegateRecord> list;
            lock (store.Sync)
            {
                list = store.Area<List<DelegateRecord>>("Delegates") ?? new List<DelegateRecord>();
            }
            return list.OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase).ThenBy(d => d.RegId).ToList();
        }

        public static DelegateRecord Find(DataStore store, int regId)
        {
            return All(store).FirstOrDefault(d => d.RegId == regId);
        }

        /// <summary>
        /// The RegId of the user's delegate entry ("Users"[].RegId), or 0 when he has none.
        /// </summary>
        public static int RegIdOf(DataStore store, User user)
        {
            if (user == null)
                return 0;
            lock (store.Sync)
            {
                var node = (store.Data["Users"] as JsonArray)?.OfType<JsonObject>()
                    .FirstOrDefault(u => u["UserId"]?.ToString() == user.UserId.ToString());
                return int.TryParse(node?["RegId"]?.ToString(), out var regId) ? regId : 0;
            }
        }

        // The caller's own delegate entry, or null.
        public static DelegateRecord Of(DataStore store, User user)
        {
            var regId = RegIdOf(store, user);
            return regId == 0 ? null : Find(store, regId);
        }

        // Case-insensitive search of one text in name, country and sector; empty text matches all.
        public static bool Matches(DelegateRecord d, string text)
        {
            return Matches(d, text, text, text);
        }

        // Name in the name, or country in the country, or sector in the sector (main or detailed); all empty matches all.
        public static bool Matches(DelegateRecord d, string name, string country, string sector)
        {
            if (string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(country) && string.IsNullOrWhiteSpace(sector))
                return true;
            return Contains(d.Name, name) || Contains(d.Country, country) || Contains(d.IndustryMainSector, sector) || Contains(d.Industry, sector);
        }

        private static bool Contains(string field, string text)
        {
            return !string.IsNullOrWhiteSpace(text) && field != null && field.IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // Link of a photo file (assets/media/, served at Event/Media/{name}); empty stays empty.
        public static string PhotoLink(HttpRequest request, string name)
        {
            return Endpoints.Event.MediaLink(request, name) ?? "";
        }

        /// <summary>
        /// Whether the caller (callerRegId, 0 = not a delegate) may send delegate d a meeting request now, and the
        /// state of their open request as text ("" when none).
        /// </summary>
        public static (bool CanSend, string Text) RequestState(DataStore store, int callerRegId, DelegateRecord d)
        {
            if (callerRegId == 0 || d.RegId == callerRegId)
                return (false, "");
            var book = Meetings.For(store);
            lock (book.Sync)
            {
                var open = book.OpenBetween(callerRegId, d.RegId);
                if (open == null)
                    return (!d.IsNotAvailableForMeeting, "");
                if (open.Status == Meetings.Accepted)
                    return (false, "Meeting scheduled on " + book.When(open.SlotId));
                return (false, open.FromRegId == callerRegId ? "Request sent" : "Request awaiting your approval");
            }
        }

        /// <summary>
        /// The delegate as the caller sees him. day: the attendance day asked for (attendance mode), else null.
        /// </summary>
        public static DelegateRow Row(DataStore store, HttpRequest request, DelegateRecord d, User caller, DateTime? day)
        {
            var callerRegId = RegIdOf(store, caller);
            var state = RequestState(store, callerRegId, d);
            var records = AttendanceLog.For(store).Records().Where(r => r.RegId == d.RegId).ToList();
            // Present: entered on that day (attendance mode), else entered today and not left.
            var last = records.LastOrDefault(r => r.Time.Date == (day ?? DateTime.Today).Date);
            var present = day != null ? records.Any(r => r.AttendanceStatus && r.Time.Date == day.Value.Date) : last != null && last.AttendanceStatus;
            int projects;
            lock (store.Sync)
            {
                projects = (store.Area<List<Project>>("Projects") ?? new List<Project>()).Count(p => p.RegId == d.RegId);
            }
            return new DelegateRow
            {
                RegId = d.RegId,
                Name = d.Name,
                RegType = Types(store).FirstOrDefault(t => t.TabId == d.ParticipantTypeId)?.RegType ?? "",
                Designation = d.Designation,
                CompanyName = d.CompanyName,
                Industry = d.Industry,
                IndustryMainSector = d.IndustryMainSector,
                PersonalProfile = d.PersonalProfile,
                CompanyProfile = d.CompanyProfile,
                Country = d.Country,
                Photo = d.FullPathPhoto,
                FullPathPhoto = PhotoLink(request, d.FullPathPhoto),
                MeetingObjective = d.MeetingObjective,
                IsSendedRequest = state.CanSend,
                IsBookmarked = caller != null && Marks.For(store).Has(caller.UserId, Marks.Delegate, d.RegId),
                IsNotAvailableForMeeting = d.IsNotAvailableForMeeting,
                RequestText = state.Text,
                Mobile = d.IsMobileVisible ? d.Mobile : "",
                IsMobileVisible = d.IsMobileVisible && !string.IsNullOrEmpty(d.Mobile),
                IsVisibleMeetingBookMark = d.RegId != callerRegId,
                IsAttendingEvent = present,
                IsAttendingMeeting = records.Count > 0,
                ProjectCount = projects == 0 ? "" : projects.ToString(),
            };
        }
    }
}
