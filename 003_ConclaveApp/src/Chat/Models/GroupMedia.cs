/*
 * Describes one media item shared in a group, with its sender, its receiver, and the file name,
 * folder and API path used to locate the image.
 */
using System;
using Newtonsoft.Json;

namespace ConclaveApp.Chat.Models
{
    public class GroupMedia
    {
        [JsonProperty("SlNo")]
        public string SlNo { get; set; }
        [JsonProperty("MediaId")]
        public string MediaId { get; set; }
        [JsonProperty("MessageId")]
        public string MessageId { get; set; }
        [JsonProperty("SenderId")]
        public string SenderId { get; set; }
        [JsonProperty("ReceiverId")]
        public string ReceiverId { get; set; }
        [JsonProperty("ImageFileName")]
        public string ImageFileName { get; set; }
        [JsonProperty("ImageFolderName")]
        public string ImageFolderName { get; set; }
        [JsonProperty("ImageApiPath")]
        public string ImageApiPath { get; set; }
        /// <summary>
        /// Deserialized by Newtonsoft.Json into a DateTime, so the payload must hold a parseable
        /// date for this key.
        /// </summary>
        [JsonProperty("DownloadExpiryDt")]
        public DateTime DownloadExpiryDt { get; set; }

    }
}
