/*
 * Plain data holder: an image URL and three text lines, all settable.
 */
namespace ConclaveApp.Chat.Views
{
    public class Banner
    {
        public string ImageUrl { get; set; }
        public string Line1 { get; set; }
       public  string Line2 { get; set; }
        public string Line3 { get; set; }
    }
}
