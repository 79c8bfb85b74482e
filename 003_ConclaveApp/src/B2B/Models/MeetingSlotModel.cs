/*
 * One bookable meeting slot; DisplayText joins TimeFrom and TimeTo, such as "10:00 to 10:30", and
 * is kept out of JSON.
 */
using Newtonsoft.Json;
using System;

namespace ConclaveApp.B2B.Models
{
    public class MeetingSlotModel
    {
        public long SlotId { get; set; }
        public DateTime SlotDate { get; set; }
        public string TimeFrom { get; set; }
        public string TimeTo { get; set; }
        [JsonIgnore]
        public string DisplayText { get { return TimeFrom + " to " + TimeTo; } }
    }
}
