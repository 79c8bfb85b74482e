namespace ElraLix.Models
{
    /// <summary>
    /// The scanned delegate as the attendance desk sees it. IsExit 0: entry is recorded next,
    /// 1: nothing to record, other: exit is recorded next. An empty Name means no such delegate.
    /// </summary>
    public class DelegateAttendanceProfile
    {
        public string Name { get; set; }
        public string ProfilePicture { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public int IsExit { get; set; }
        public string Alert { get; set; }
        public bool IsDesignation { get { return !string.IsNullOrEmpty(Designation); } }
        public bool IsCompanyName { get { return !string.IsNullOrEmpty(CompanyName); } }
        public bool IsEmail { get { return !string.IsNullOrEmpty(Email); } }
    }
}
