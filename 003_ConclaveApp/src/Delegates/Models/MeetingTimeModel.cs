namespace ConclaveApp.Delegates.Models
{
    /// <summary>
    /// One B2B meeting check-in of a delegate, as text.
    /// </summary>
    public class MeetingTimeModel
    {
        public string Date { get; set; }
        public string Time { get; set; }
    }
}
