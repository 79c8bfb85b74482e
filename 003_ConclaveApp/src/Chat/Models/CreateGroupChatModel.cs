/*
 * Carries a group chat's id, name, member ids and profile image fields; GroupMembers takes any
 * enumerable sequence of ids.
 */
using System.Collections.Generic;

namespace ConclaveApp.Chat.Models
{
    public class CreateGroupChatModel:BaseModel
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public IEnumerable<string> GroupMembers { get; set; }
        public string  GroupProfile { get; set; }
        public string GroupProfileImageName { get; set; }
    }
}
