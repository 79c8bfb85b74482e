// Stand-in for the event API's user accounts (data.json "Users"); field names as the app's UserDetails.
namespace EventServer.Models
{
    public class User
    {
        public int UserId { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string UserName { get; set; }
        public string UserToken { get; set; }
        public bool IsRegComplete { get; set; }
    }
}
