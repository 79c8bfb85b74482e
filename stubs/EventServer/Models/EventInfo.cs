// Stand-in for the event API's event record (data.json "Event").
using System;

namespace EventServer.Models
{
    public class EventInfo
    {
        public long EventId { get; set; }
        public string Name { get; set; }
        public string Venue { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
