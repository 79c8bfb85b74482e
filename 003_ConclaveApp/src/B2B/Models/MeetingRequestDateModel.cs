/*
 * One proposed meeting date; ConvertedDate shows it as two-digit day, full month name and
 * four-digit year.
 */
using System;

namespace ConclaveApp.B2B.Models
{
    public class MeetingRequestDateModel
    {
        public DateTime Date { get; set; }
        public string ConvertedDate { get { return Date.ToString("dd MMMM yyyy"); } }
    }
}
