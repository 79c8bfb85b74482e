/*
 * Maps the schedule response: ScheduleListModels gives one group per proposed date, and each
 * group's ScheduleDatas entries are read into generic FirstLine to FifthLine display slots. The
 * date strings are computed for display and kept out of JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ConclaveApp.B2B.MySchedule.Models
{
    public class ScheduleModel
    {
        [JsonProperty("ScheduleListModels")]
        public List<ScheduleLists> PSLists { get; set; }
    }
    public class ScheduleLists
    {
        [JsonProperty("ProposedDate")]
        public DateTime ProgramDate { get; set; }
        [JsonProperty("ScheduleDatas")]
        public List<ProgramScheduleListModel> ProgramScheduleListModels { get; set; }
        [JsonIgnore]
        public string PrgromDateShortDateString { get { return ProgramDate.ToString("dddd"); } }
        [JsonIgnore]
        public string PrgromDateLongtString { get { return ProgramDate.ToString("dd MMMM yyyy"); } }
    }
    public class ProgramScheduleListModel
    {
        [JsonProperty("ScheduleTime")]
        public string FirstLine { get; set; }
        [JsonProperty("Name")]
        public string SecondLine { get; set; }
        [JsonProperty("Designation")]
        public string ThirdLine { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// Mobile and IsMobileVisible have no JsonProperty, so they match JSON keys of the same
        /// name.
        /// </summary>
        public bool IsMobileVisible { get; set; }
        [JsonProperty("CompanyName")]
        public string FourthLine { get; set; }
        [JsonProperty("Venue")]
        public string FifthLine { get; set; }
        [JsonIgnore]
        public bool IsSelected { get; set; }=true;
    }
}
