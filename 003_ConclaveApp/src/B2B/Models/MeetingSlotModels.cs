/*
 * Pairs an availability flag with a list of meeting slots.
 */
using System.Collections.Generic;

namespace ConclaveApp.B2B.Models
{
    public class MeetingSlotModels
    {
        public bool IsAvailable { get; set; }
        public List<MeetingSlotModel> MeetingSlotModel { get; set; }
    }
}
