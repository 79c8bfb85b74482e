/*
 * Two visibility flags: whether the user is listed among participants and whether they are
 * available for B2B meetings.
 */
namespace ConclaveApp.B2B.Models
{
    public class VisibiltySettingsModel
    {
        public bool IsInListOfParticipants { get; set; }
        public bool B2BMeetingAvailability { get; set; }
    }
}
