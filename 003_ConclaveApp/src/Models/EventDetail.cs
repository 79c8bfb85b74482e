namespace ConclaveApp.Models
{
    /// <summary>
    /// The About page (TheConclave); each part shows when its flag is set.
    /// </summary>
    public class EventDetail
    {
        public string PageTitle { get; set; }
        public bool IsBanner { get; set; }
        public string Banner { get; set; }
        public bool IsTitle { get; set; }
        public string FromToDate { get; set; }
        public string Vanue { get; set; }
        public bool IsDescription { get; set; }
        public string Description { get; set; }
        public string DescForiOS { get; set; }
    }
}
