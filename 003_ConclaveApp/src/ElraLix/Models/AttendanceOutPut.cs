/*
 * Carries the result of an attendance action as a success flag and a message.
 */
namespace ElraLix.Models
{
    public class AttendanceOutPut
    {
        public bool Status { get; set; }
        public string Message { get; set; }
    }
}
