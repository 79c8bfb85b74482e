namespace ConclaveApp.Models
{
    /// <summary>
    /// The event's contact details shown on the ContactUs page.
    /// </summary>
    public class ContactDetails
    {
        public string Title { get; set; }
        public string ContactPerson { get; set; }
        public string Designation { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
    }
}
