/*
 * Holds one contact in JSON form via Newtonsoft.Json; each property binds to its attribute's key,
 * and Index stays local.
 */
using System;
using Newtonsoft.Json;

namespace ConclaveApp.Chat.Models
{
    public class ContactDetailModel : BaseModel
    {
        [JsonIgnore]
        public int Index { get; set; }
        [JsonProperty("ContactName")]
        public string ContactName { get; set; }
        [JsonProperty("Designation")]
        public string Designation { get; set; }
        [JsonProperty("ProfilePicture")]
        public string ImageUrl { get; set; }
        [JsonProperty("OrgName")]
        public string OrgName { get; set; }
        [JsonProperty("ContactId")]
        public string ContactId { get; set; }
        [JsonProperty("isActiveForChat")]
        public string isActiveForChat { get; set; }
        /// <summary>
        /// Carries no attribute, so Newtonsoft.Json binds it by its own name, IsBlocked.
        /// </summary>
        public bool IsBlocked { get; set; }
    }
}
