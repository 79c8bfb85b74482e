namespace ConclaveApp.Models
{
    /// <summary>
    /// The signed-in user as LogIn returns it. Email is set by LoginHelper from what was typed.
    /// </summary>
    public class UserDetails
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string UserToken { get; set; }
        public bool IsRegComplete { get; set; }
    }

    /// <summary>
    /// One registration found by ConfirmEmail.
    /// </summary>
    public class ConfirmEmailDetail
    {
        public int RegId { get; set; }
    }
}
