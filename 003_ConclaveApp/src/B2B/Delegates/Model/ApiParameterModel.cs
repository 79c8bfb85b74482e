/*
 * Holds the filters and paging of a delegate list request: event, participant type, search fields
 * and page position.
 */
namespace ConclaveApp.B2B.Delegates.Model
{
    public class ApiParameterModel
    {
        public long EventId { get; set; }
        public long ParticipantTypeId { get; set; }
        public bool IsShortList { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public string Sector { get; set; }
        public bool? AttedanceType { get; set; }
        public long PageIndex { get; set; } = 1;
        public string EventDate { get; set; }
        /// <summary>
        /// Get-only, so every request carries ten items per page.
        /// </summary>
        public long PageSize { get; } = 10;
    }
}
