/*
 * Delegate record read with Newtonsoft.Json, where several properties map to differently named
 * JSON fields, plus flags and image names computed on read for binding. The Is… flags report
 * whether the matching text is non-empty, and the image properties pick file names from the
 * bookmark and sent-request state.
 */
using PagingList;
using ConclaveApp.ProjectsOpportunities.Models;
using Newtonsoft.Json;
using System;

namespace ConclaveApp.Delegates.Models
{
    public class DelegatesModel : BaseModel, IIndexedItemsSource
    {
        [JsonProperty("_ProjectDetail")]
        public ProjectDetail ProjectDetails { get; set; }

        [JsonProperty("Name")]
        public string FullName { get; set; }
        public int RegId { get; set; }
        public string RegType { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Industry { get; set; }
        public string PersonalProfile { get; set; }
        public string CompanyProfile { get; set; }
        public string Country { get; set; }
        public string IndustryMainSector { get; set; }
        public string Photo { get; set; }
        [JsonProperty("FullPathPhoto")]
        public string ImageLink { get; set; } = " ";
        /// <summary>
        /// True only when FullName is neither null nor empty; the empty setter drops any assigned
        /// value, so deserializing or binding to it changes nothing.
        /// </summary>
        public bool IsFullName
        {
            get
            {
                if (string.IsNullOrEmpty(FullName))
                    return false;
                else
                    return true;
            }
            set { }
        }

        /// <summary>
        /// Same rule as IsFullName, applied to Designation.
        /// </summary>
        public bool IsDesignation
        {
            get
            {
                if (string.IsNullOrEmpty(Designation))
                    return false;
                else
                    return true;
            }
            set { }
        }

        /// <summary>
        /// Same rule, applied to CompanyName.
        /// </summary>
        public bool IsCompanyName
        {
            get
            {
                if (string.IsNullOrEmpty(CompanyName))
                    return false;
                else
                    return true;
            }
            set { }
        }

        /// <summary>
        /// Same rule, applied to Country.
        /// </summary>
        public bool IsCountry
        {
            get
            {
                if (string.IsNullOrEmpty(Country))
                    return false;
                else
                    return true;
            }
            set { }
        }
        public string MeetingObjective { get; set; }
        public int Index { get; set; }
        [JsonProperty("IsSendedRequest")]
        public bool IsSended { get; set; }
        public bool IsBookmarked { get; set; }
        /// <summary>
        /// Computed on each read: a bookmarked delegate gives "bookmark3.png", otherwise
        /// "bookmark2.png".
        /// </summary>
        public string BookmarkedImage { get { return IsBookmarked ? "bookmark3.png" : "bookmark2.png"; } }
        /// <summary>
        /// Follows IsSended, which is filled from the JSON "IsSendedRequest" field: true gives
        /// "Mail1.png", false gives "Mail2.png".
        /// </summary>
        public string SendImage { get { return IsSended ? "Mail1.png" : "Mail2.png"; } }
        public bool IsNotAvailableForMeeting { get; set; }
        private string requestText;
        public string RequestText { get { return requestText; } set { requestText = value; } }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public bool IsVisibleMeetingBookMark { get; set; }
        public bool IsAttendingEvent { get; set; }
        public bool IsAttendingMeeting { get; set; }
        public string ProjectCount { get; set; }
    }

    public class ProjectDetail
    {
        public string ProjectName { get; set; }
        /// <summary>
        /// Typed as object, so Newtonsoft stores whatever JSON shape arrives, and readers must
        /// check its runtime type.
        /// </summary>
        public object SectorName { get; set; }
        public int ProjectCount { get; set; }
        public object Countries { get; set; }
    }
}
