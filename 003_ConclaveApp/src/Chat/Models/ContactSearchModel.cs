/*
 * Defines the request and list shapes for contact search and for pinning, muting and blocking
 * chats, each serialized through Newtonsoft.Json with keys set in attributes. Pin, mute and block
 * requests each take a list of ids, so one request can apply to several chats. Sector and
 * organisation items share BaseClass, whose IsAlternate flag picks a row background. Its static
 * Alternate flag is reset to false whenever a SectorList or OrganisationsList is constructed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ConclaveApp.Chat.Models
{
    public class ContactSearch 
    {
        [JsonProperty("OrgName")]
        public string OrgName { get; set; }
        [JsonProperty("ContactName")]
        public string ContactName { get; set; }
        [JsonProperty("Sectors")]
        public string Sectors { get; set; }
        [JsonProperty("PageIndex")]
        public int PageIndex { get; set; }
        [JsonProperty("ContactId")]
        public string ContactId { get; set; }
        [JsonProperty("City")]
        public string City { get; set; }
        public bool IsBlocked { get; set; }
    }

    // Class for Pining chat
    public class ChatPinSend
    {
        [JsonProperty("ToId")]
        public List<string> ToId { get; set; }
        [JsonProperty("IsPinned")]
        public bool IsPinned { get; set; }
    }

    // class used for muting chat
    public class ChatMuteSend
    {
        [JsonProperty("MuteTo")]
        public List<string> MuteTo { get; set; }
        /// <summary>
        /// The C# name IsMuted is sent under the key IsMute.
        /// </summary>
        [JsonProperty("IsMute")]
        public bool IsMuted { get; set; }
        [JsonProperty("MuteFor")]
        public DateTime MuteFor { get; set; }
    }

    // class used for blocking and unblocking chat
    public class ChatBlockSend
    {
        [JsonProperty("BlockUser")]
        public List<string> BlockUser { get; set; }
        [JsonProperty("IsBlock")]
        public bool IsBlock { get; set; }
    }

    // class to hold sectors information 
    public class SectorList
    {
        [JsonProperty("Sectors")]
        public List<Sector> Sectors { get; set; }
        public SectorList()
        {
            // Alternate is static, so this reset is seen by every BaseClass instance, not just
            // this list.
            BaseClass.Alternate = false;
        }
    }

    // class to hold individual sector information
    public class Sector : BaseClass
    {
        [JsonProperty("SectorId")]
        public string Id { get; set; }
        [JsonProperty("SectorName")]
        public string Name { get; set; }
    }

    public class BaseClass
    {
        /// <summary>
        /// Set per item; BackGroundColor reads only this field, never the static Alternate.
        /// </summary>
        public bool IsAlternate;
        public static bool Alternate;
        /// <summary>
        /// Maps IsAlternate to a hex colour: false gives #ffffff, true gives #eeeeee.
        /// </summary>
        public string BackGroundColor
        {
            get
            {
                if (!IsAlternate)
                    return "#ffffff";
                return "#eeeeee";
            }
        }
    }

    //class to hold organisation types
    public class Organisation
    {
        [JsonProperty("OrganisationsList")]
        public List<OrganisationsList> OrganisationsList { get; set; }
        [JsonProperty("SearchFor")]
        public string SearchFor { get; set; }
    }

    // class to hold individual organisation types
    public class OrganisationsList : BaseClass
    {
        [JsonProperty("CompanyName")]
        public string Name { get; set; }
        [JsonProperty("OrganisationTypeId")]
        public string Id { get; set; }
        /// <summary>
        /// Runs once per deserialized item, so each new entry resets the shared Alternate flag to
        /// false again.
        /// </summary>
        public OrganisationsList()
        {
            BaseClass.Alternate = false;
        }
    }
}
