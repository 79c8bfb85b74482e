/*
 * Venue response: an availability flag and a list of meeting venues, each with an id and a name.
 */
using System.Collections.Generic;

namespace ConclaveApp.B2B.Models
{
    public class VenueModel
    {
        public bool IsAvailable { get; set; }
        public List<MeetingVenue> MeetingVenueModel { get; set; }
    }
    public class MeetingVenue
    {
        public long VenueId { get; set; }
        public string Venue { get; set; }
    }
}
