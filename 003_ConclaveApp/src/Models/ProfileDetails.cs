/*
 * Profile fields plus visibility flags. Designation and personal profile are shown according to
 * flags from the server, while company and e-mail show whenever their text is not blank.
 */
namespace ConclaveApp.Models
{
    /// <summary>
    /// A contact's profile (ProfilePage).
    /// </summary>
    public class ProfileDetails
    {
        public string ProfilePicture { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string PersonalProfile { get; set; }
        public bool IsDesignation { get; set; }
        public bool IsPersonalProfile { get; set; }
        public bool IsCompanyName => !string.IsNullOrWhiteSpace(CompanyName);
        /// <summary>
        /// An Email that is null, empty or only spaces gives false.
        /// </summary>
        public bool IsEmail => !string.IsNullOrWhiteSpace(Email);
    }
}
