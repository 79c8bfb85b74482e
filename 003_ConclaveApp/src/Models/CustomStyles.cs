namespace ConclaveApp.Models
{
    /// <summary>
    /// The event's colours (hex strings) that replace the App resources at start.
    /// </summary>
    public class CustomStyles
    {
        public string MainColor { get; set; }
        public string TitleColor { get; set; }
        public string ButtonColor { get; set; }
        public string ButtonTextColor { get; set; }
        public string MediumMainColor { get; set; }
        public string LightMainColor { get; set; }
        public string LandingPageTextColor { get; set; }
        public string LandingPageBannerColor { get; set; }
        public string LandingPageBackGroundColor { get; set; }
    }
}
