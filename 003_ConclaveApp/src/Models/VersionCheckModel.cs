using Newtonsoft.Json;
using System;

namespace ConclaveApp.Models
{
    /// <summary>
    /// The newest app version the server offers for a platform.
    /// </summary>
    public class VersionCheckModel
    {
        public string Version { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsMandatory { get; set; }
        public string DownloadLink { get; set; }

        /// <summary>
        /// Version parsed; null when the server sent none or an unreadable one.
        /// </summary>
        [JsonIgnore]
        public Version RealVersion => System.Version.TryParse(Version, out var version) ? version : null;
    }
}
