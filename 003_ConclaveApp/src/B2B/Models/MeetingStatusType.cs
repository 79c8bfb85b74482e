/*
 * Meeting status kinds; with no explicit values, they number 0 to 3 in declared order.
 */
namespace ConclaveApp.B2B.Models
{ 
    public enum MeetingStatusType
    {
        SentRequest,
        Accepted,
        Rejected,
        Pending,
    }
}
