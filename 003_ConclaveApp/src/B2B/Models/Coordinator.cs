/*
 * A coordinator's contact card; the dashboard dials Mobile and mails Email.
 */
namespace ConclaveApp.B2B.Models
{
    public class Coordinator
    {
        public string Name { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Image { get; set; }
    }
}
