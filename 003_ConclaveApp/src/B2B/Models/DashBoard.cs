/*
 * Holds dashboard figures for a delegate type: availability, email count, coordinators and a count
 * for each meeting status.
 */
using System.Collections.Generic;

namespace ConclaveApp.B2B.Models
{
    public class DashBoard
    {
        public string DelegateType { get; set; }
        public bool Visibility { get; set; }
        /// <summary>
        /// Derived only from Visibility; the empty setter discards any assigned value, so binding
        /// or deserializing into it has no effect.
        /// </summary>
        public string TextVisibility 
        { 
            get
            {
                if (!Visibility)
                {
                    return "Not Available";
                }
                return "Available";
            }
            set 
            { }
        }
        public long EmailCount { get; set; }
        public List<Coordinator> Cordinators { get; set; }
        public List<MeetingStatus> MeetingStatus { get; set; }
    }
    public class MeetingStatus
    {
        public MeetingStatusType StatusType { get; set; }
        public string Text { get; set; }
        public string Count { get; set; }
        public string CountColor { get; set; }
    }
}
