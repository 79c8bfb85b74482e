/*
 * Plain data holder for a long button id plus two strings, one an event date.
 */
namespace ElraLix.Models
{
    public class ButtonDetail
    {
        public long ButtonId { get; set; }

        public string ButtonView { get; set; }

        public string EventDate { get; set; }
    }
}
