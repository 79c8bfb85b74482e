/*
 * Holds the group details returned as JSON: the group's id, name, creator and profile, its members
 * with their admin flag, and the media shared in it as GroupMedia items.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ConclaveApp.Chat.Models
{
   public class GroupInfoModel
    {
        /// <summary>
        /// Binding follows the attribute key MemberDeatilLists exactly as written, not the property
        /// name, so the key must match the payload.
        /// </summary>
        [JsonProperty("MemberDeatilLists")]
        public List<MemberDetail> MemberDetailLists { get; set; }
        [JsonProperty("groupMedias")]
        public List<GroupMedia> groupMedias {get;set;}
        [JsonProperty("GroupName")]
        public string GroupName { get; set;}

        [JsonProperty("CreatedBy")]
        public string CreatedBy { get; set; }

        [JsonProperty("GroupProfile")]
        public string GroupProfile { get; set; }
        /// <summary>
        /// Kept as a string here, unlike the int GroupId in CreateGroupChatModel.
        /// </summary>
        [JsonProperty("GroupId")]
        public string GroupId { get; set; }
    }
    public class MemberDetail
    {
        [JsonProperty("MemberId")]
        public string MemberId { get; set; }
        [JsonProperty("MemberName")]
        public string MemberName { get; set; }
        [JsonProperty("ProfileImage")]
        public string ProfileImage { get; set; }
        [JsonProperty("Designation")]
        public string Designation { get; set; }
        [JsonProperty("Organization")]
        public string Organization { get; set; }
        [JsonProperty("IsAdmin")]
        public bool IsAdmin { get; set; }

    }
}
