namespace ConclaveApp.Models
{
    /// <summary>
    /// A section of the event as the server lists it (GetSectionDetail): where it shows (home
    /// tiles, drawer or both), its tile image (an asset name) and its unread count.
    /// </summary>
    public class SectionDetail
    {
        public MenuItemType MenuItemType { get; set; }
        public string DisplayName { get; set; }
        public string MenuItemImage { get; set; }
        public bool IsLoginRequired { get; set; }
        public BindIn Availablility { get; set; }
        public int NotificationCount { get; set; }
    }
}
