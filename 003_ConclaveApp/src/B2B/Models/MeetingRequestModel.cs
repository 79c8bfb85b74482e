/*
 * Holds the list of meeting request dates, each with its display form.
 */
using System.Collections.Generic;

namespace ConclaveApp.B2B.Models
{
    public class MeetingRequestModel
    {
        public List<MeetingRequestDateModel> MeetingRequestDates { get; set; }
    }
}
