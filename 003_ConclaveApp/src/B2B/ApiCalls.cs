using ConclaveApp.B2B.Models;
using ConclaveApp.B2B.MySchedule.Models;
using ConclaveApp.B2B.Requests.Models;
using ConclaveApp.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ConclaveApp.B2B
{
    internal static class ApiCalls
    {
        public static Task<DashBoard> GetDashBoard(long EventId)
        {
            return NewClient.GetDataAsync<DashBoard>("B2B/GetDashBoard?EventId=" + EventId);
        }

        /// <summary>
        /// The event days open for B2B meetings.
        /// </summary>
        public static Task<MeetingRequestModel> GetMeetingRequestDates(long EventId)
        {
            return NewClient.GetDataAsync<MeetingRequestModel>("B2B/GetMeetingRequestDates?EventId=" + EventId);
        }

        /// <summary>
        /// The slots of that day free for both the user and RegId.
        /// </summary>
        public static Task<MeetingSlotModels> GetSlots(long EventId, DateTime Date, int RegId)
        {
            return NewClient.GetDataAsync<MeetingSlotModels>($"B2B/GetSlots?EventId={EventId}&Date={Date:yyyy-MM-dd}&RegId={RegId}");
        }

        public static Task<VenueModel> GetVenue(long EventId, DateTime Date, long SlotId)
        {
            return NewClient.GetDataAsync<VenueModel>($"B2B/GetVenue?EventId={EventId}&Date={Date:yyyy-MM-dd}&SlotId={SlotId}");
        }

        /// <summary>
        /// The result holds ReturnStatus (bool) and Message (string).
        /// </summary>
        public static Task<JObject> SaveB2BMeeting(bool IsReschedule, long EventId, string UserName, int RegId, DateTime MeetingDate, string Agenda, long SlotId, long VenueId, DateTime RequestDate, int MeetingId)
        {
            return NewClient.PostDataAsync<object, JObject>(new { IsReschedule, EventId, UserName, RegId, MeetingDate, Agenda, SlotId, VenueId, RequestDate, MeetingId }, "B2B/SaveB2BMeeting");
        }

        /// <summary>
        /// Action is "Confirm" or "Cancel". The result holds ReturnStatus (bool) and Message (string).
        /// </summary>
        public static Task<JObject> UpdateMeetingStatus(long EventId, int MeetingId, string Action, string Reason)
        {
            return NewClient.PostDataAsync<object, JObject>(new { EventId, MeetingId, Action, Reason }, "B2B/UpdateMeetingStatus");
        }

        /// <summary>
        /// The user's meetings of one status. Blocks: the paged list calls it on its worker thread.
        /// </summary>
        public static MeetingListModel GetMeetingList(string EventId, string StatusType)
        {
            return NewClient.GetDataAsync<MeetingListModel>($"B2B/GetMeetingList?EventId={EventId}&StatusType={StatusType}").GetAwaiter().GetResult();
        }

        public static Task<List<SMSEmailList>> GetEmailSmsList(long EventId, int PageIndex, int PageSize)
        {
            return NewClient.GetDataAsync<List<SMSEmailList>>($"B2B/GetEmailSmsList?EventId={EventId}&PageIndex={PageIndex}&PageSize={PageSize}");
        }

        public static Task<ScheduleModel> GetMySchedule(long EventId)
        {
            return NewClient.GetDataAsync<ScheduleModel>("B2B/GetMySchedule?EventId=" + EventId);
        }

        /// <summary>
        /// Blocks until the link arrives; empty or null when there is nothing to download.
        /// </summary>
        public static string GetMyScheduleDownloadLink(long EventId)
        {
            return NewClient.GetDataAsync<string>("B2B/GetMySchedulePdf?EventId=" + EventId).GetAwaiter().GetResult();
        }
    }
}
