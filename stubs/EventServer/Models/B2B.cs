// Stand-in for the event API's B2B meeting records (data.json "B2B"); answer fields named as the app's B2B models
// (DashBoard, MeetingRequestModel, MeetingSlotModels, VenueModel, MeetingListModel, SMSEmailList, ScheduleModel).
using System;
using System.Collections.Generic;

namespace EventServer.Models
{
    public class B2BData
    {
        public List<B2BCoordinator> Coordinators { get; set; } = new List<B2BCoordinator>();
        public List<B2BSlot> Slots { get; set; } = new List<B2BSlot>();
        public List<B2BVenue> Venues { get; set; } = new List<B2BVenue>();
        public List<B2BMeeting> Meetings { get; set; } = new List<B2BMeeting>();
        public List<CoordinatorMessage> Messages { get; set; } = new List<CoordinatorMessage>();
    }

    // Image: a file name in assets/media/ (answers give its Event/Media link).
    public class B2BCoordinator
    {
        public string Name { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Image { get; set; }
    }

    // A meeting slot of one day; times as the app shows them ("09:30 AM").
    public class B2BSlot
    {
        public long SlotId { get; set; }
        public DateTime SlotDate { get; set; }
        public string TimeFrom { get; set; }
        public string TimeTo { get; set; }
    }

    public class B2BVenue
    {
        public long VenueId { get; set; }
        public string Venue { get; set; }
    }

    // A meeting request from one delegate to another. Status: Pending, Accepted or Rejected; ClosedBy: the RegId
    // that gave Reason (on confirm or cancel).
    public class B2BMeeting
    {
        public int Id { get; set; }
        public int FromRegId { get; set; }
        public int ToRegId { get; set; }
        public long SlotId { get; set; }
        public long VenueId { get; set; }
        public string Agenda { get; set; }
        public string Status { get; set; }
        public string Reason { get; set; }
        public int ClosedBy { get; set; }
        public DateTime RequestDate { get; set; }
    }

    // A coordinator message; RegIds null or empty = for every delegate.
    public class CoordinatorMessage
    {
        public int Id { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string PostedBy { get; set; }
        public DateTime PostedOn { get; set; }
        public List<int> RegIds { get; set; }
    }

    // Answer of B2B/GetDashBoard. StatusType: the app's MeetingStatusType as a number.
    public class B2BDashBoard
    {
        public string DelegateType { get; set; }
        public bool Visibility { get; set; }
        public long EmailCount { get; set; }
        public List<B2BCoordinator> Cordinators { get; set; }
        public List<B2BStatusTile> MeetingStatus { get; set; }
    }

    public class B2BStatusTile
    {
        public int StatusType { get; set; }
        public string Text { get; set; }
        public string Count { get; set; }
        public string CountColor { get; set; }
    }

    public class B2BMeetingDates
    {
        public List<B2BMeetingDate> MeetingRequestDates { get; set; }
    }

    public class B2BMeetingDate
    {
        public DateTime Date { get; set; }
    }

    public class B2BSlots
    {
        public bool IsAvailable { get; set; }
        public List<B2BSlot> MeetingSlotModel { get; set; }
    }

    public class B2BVenues
    {
        public bool IsAvailable { get; set; }
        public List<B2BVenue> MeetingVenueModel { get; set; }
    }

    // Body of B2B/SaveB2BMeeting. RequestDate comes with the phone's offset.
    public class B2BSaveInput
    {
        public bool IsReschedule { get; set; }
        public long EventId { get; set; }
        public string UserName { get; set; }
        public int RegId { get; set; }
        public DateTime MeetingDate { get; set; }
        public string Agenda { get; set; }
        public long SlotId { get; set; }
        public long VenueId { get; set; }
        public DateTimeOffset RequestDate { get; set; }
        public int MeetingId { get; set; }
    }

    // Body of B2B/UpdateMeetingStatus. Action: "Confirm" or "Cancel".
    public class B2BStatusInput
    {
        public long EventId { get; set; }
        public int MeetingId { get; set; }
        public string Action { get; set; }
        public string Reason { get; set; }
    }

    public class B2BResult
    {
        public bool ReturnStatus { get; set; }
        public string Message { get; set; }
    }

    // One meeting in a status list (the app's ReceivedRequest); person fields are the other party's.
    public class B2BMeetingRow
    {
        public int Meeting_req_id { get; set; }
        public string Id { get; set; }
        public string FullName { get; set; }
        public string Designation { get; set; }
        public string Company { get; set; }
        public string Country { get; set; }
        public string Image { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public string SentOn { get; set; }
        public string Venue { get; set; }
        public string MeetingObjective { get; set; }
        public string Reason { get; set; }
        public bool IsVenueOccupied { get; set; }
        public string VenueOccupiedText { get; set; }
        public bool IsVenueOccupiedReal { get; set; }
        public bool Reject { get; set; }
        public bool Reschedule { get; set; }
    }

    public class B2BMeetingList
    {
        public List<B2BMeetingRow> BaseDelegateModel { get; set; }
    }

    public class B2BMessageRow
    {
        public string Subject { get; set; }
        public string Description { get; set; }
        public string PostedBy { get; set; }
        public string PostedOn { get; set; }
    }

    public class B2BSchedule
    {
        public List<B2BScheduleDay> ScheduleListModels { get; set; }
    }

    public class B2BScheduleDay
    {
        public DateTime ProposedDate { get; set; }
        public List<B2BScheduleItem> ScheduleDatas { get; set; }
    }

    public class B2BScheduleItem
    {
        public string ScheduleTime { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public string CompanyName { get; set; }
        public string Venue { get; set; }
    }
}
