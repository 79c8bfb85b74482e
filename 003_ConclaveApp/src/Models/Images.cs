using System;

namespace ConclaveApp.Models
{
    /// <summary>
    /// State of the server's asset zip for a screen density: when it last changed, how many
    /// files it holds and where to download it.
    /// </summary>
    public class Images
    {
        public DateTime LastUpdatedDateTime { get; set; }
        public int FileCount { get; set; }
        public string Link { get; set; }
    }
}
