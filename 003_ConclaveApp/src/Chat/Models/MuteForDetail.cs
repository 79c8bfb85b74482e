/*
 * Holds one mute-duration option with a selection flag, plus a wrapper class whose MuteForDetail
 * list binds to the key of the same name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ConclaveApp.Chat.Models
{
    public class MuteForDetail : BaseModel
    {
        /// <summary>
        /// Static, so one list is shared across all instances.
        /// </summary>
        public static List<MuteForDetail> MuteForDetailList;

        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("MuteFor")]
        public string MuteFor { get; set; }

        [JsonIgnore]
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }

            set
            {
                _IsSelected = value;
            }
        }
    }

    public class MuteForDetailList
    {
        public List<MuteForDetail> MuteForDetail { get; set; }
    }

}
