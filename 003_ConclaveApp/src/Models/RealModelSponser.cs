namespace ConclaveApp.Models
{
    /// <summary>
    /// A sponsor row: its category band (colours as hex strings), logo and link.
    /// </summary>
    public class RealModelSponser
    {
        public string Category { get; set; }
        public string BackGroundColor { get; set; }
        public string TextColor { get; set; }
        public string ImageSource { get; set; }
        public string NavigationLink { get; set; }
    }
}
