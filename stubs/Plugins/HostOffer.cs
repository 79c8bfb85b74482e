// Stand-in for the phone's gallery, camera and file pickers (Plugin.Media, Plugin.FilePicker): the host
// names the file the user would choose; each pick consumes it, none offered means the user cancelled.
using System.Threading;

namespace Plugin
{
    public static class HostOffer
    {
        // Full path of the file the next picker hands over; set by the host (`offer FILE`).
        public static string File;

        internal static string Take()
        {
            return Interlocked.Exchange(ref File, null);
        }
    }
}
