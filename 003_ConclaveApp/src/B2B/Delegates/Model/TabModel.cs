/*
 * Holds the delegate tab response: a tabList array of tabs, each reading RegType as its title and
 * TabId as its id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ConclaveApp.B2B.Delegates.Model
{
    public class TabModel
    {
        [JsonProperty("tabList")]
        public List<TabDetail> TabDetails { get; set; }
    }
    public class TabDetail
    {
        [JsonProperty("RegType")]
        public string Title { get; set; }
        [JsonProperty("TabId")]
        public long Id { get; set; }
    }
}
