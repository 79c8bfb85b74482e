using ConclaveApp.B2B.Models;
using PagingList;
using System.Collections.Generic;

namespace ConclaveApp.B2B.Requests.Models
{
    /// <summary>
    /// One meeting request in a status list. Id is the other party's RegId.
    /// </summary>
    public class ReceivedRequest : BaseDelegateModel, IIndexedItemsSource
    {
        public int Meeting_req_id { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public string SentOn { get; set; }
        public string Venue { get; set; }
        public string MeetingObjective { get; set; }
        public string Reason { get; set; }
        public bool IsVenueOccupied { get; set; }
        public string VenueOccupiedText { get; set; }
        /// <summary>
        /// The actions the user may take (Confirm, Cancel, Reschedule), as the server decides
        /// for the status and the user's side of the request.
        /// </summary>
        public bool IsVenueOccupiedReal { get; set; }
        public bool Reject { get; set; }
        public bool Reschedule { get; set; }
        public bool IsDesignation => !string.IsNullOrEmpty(Designation);
        public bool IsComapny => !string.IsNullOrEmpty(Company);
        public bool IsCountry => !string.IsNullOrEmpty(Country);
        public bool IsSentOn => !string.IsNullOrEmpty(SentOn);
        public bool IsVenue => !string.IsNullOrEmpty(Venue);
        public bool IsMeetingObjective => !string.IsNullOrEmpty(MeetingObjective);
        public bool IsReason => !string.IsNullOrEmpty(Reason);
        public int Index { get; set; }
    }

    public class MeetingListModel
    {
        public List<ReceivedRequest> BaseDelegateModel { get; set; }
    }
}
