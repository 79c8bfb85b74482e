/*
 * Defines menu identities and placement. BindIn tells where an entry appears, and MenuItemType
 * numbers each app section from 1 to 25. HomeMenuItem pairs a section with its title and with
 * whether login is needed.
 */
using Xamarin.Forms;

namespace ConclaveApp.Models
{
    public enum BindIn
    {
        Home=1,
        Drawer=2,
        /// <summary>
        /// Both equals Home plus Drawer (1 + 2 = 3).
        /// </summary>
        Both=3,
    }
    public enum MenuItemType
    {
        TheConclave = 1,
        Programme = 2,
        Delegates = 3,
        ProjectOpportunities = 4,
        Partners= 5,
        Sponsers = 6,
        Venue = 7,
        B2B = 8,
        Chat = 9,
        SocialFeed = 10,
        LiveCast = 11,
        Publication = 12,
        KnowledgeBank = 13,
        Contactus = 14,
        LatestUpdate = 15,
        FocusSector = 16,
        ProgramSchedule = 17,
        Speakers = 18,
        PhotoGallery = 19,
        VideoGallery = 20,
        Home = 21,
        LogIn = 22,
        Notifications = 23,
        Attendance = 24,
        MeetingAttendance = 25,
    }

    /// <summary>
    /// One entry of the drawer menu (and the target of a landing tile).
    /// </summary>
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }
        public string Title { get; set; }
        public bool LoginRequired { get; set; }
    }
}
