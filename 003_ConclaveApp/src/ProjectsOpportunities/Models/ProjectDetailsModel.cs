/*
 * Data shapes for the project opportunities screens. ProjectOpportunitie bundles tab, summary,
 * detail, filter and button lists with a Count pair in one object. ProjectOpportunityDetailsINPut
 * carries the request parameters that select which of that data is wanted. Sector and Country
 * adapt to FilterPopUpItem by overriding Id and Name. ProjectDetail adds read-only flags and image
 * names computed from its stored fields.
 */
using System;
using System.Collections.Generic;
using ConclaveApp.CustomRenderers;
using Newtonsoft.Json;
using Xamarin.Forms;
using static ConclaveApp.Helpers.Enums;

namespace ConclaveApp.ProjectsOpportunities.Models
{
    public class ProjectDetailsModel
    {
        public string Name { get; set; }
        public long Count { get; set; }
        public string List { get; set; }
        public string CountTitle { get; set; }
        public string ListTitle { get; set; }
        public string NameTitle { get; set; }
    }

    public class ProjectSummaryDetail : PagingList.IIndexedItemsSource
    {
        public string ProjectSector { get; set; }
        public int Count { get; set; }
        public string CountryName { get; set; }
        public int Index { get; set; }
        public int SectorId { get; set; }
    }

    /// <summary>
    /// Besides stored contact and project fields, several properties here are computed on every
    /// read, so they follow their source fields without any extra update step.
    /// </summary>
    public class ProjectDetail: BaseModel , PagingList.IIndexedItemsSource
    {
        public string ProjectDescription { get; set; }
        public string projectSectors { get; set; }
        public string ProjectValue { get; set; }
        public string CountryName { get; set; }

        /// <summary>
        /// Each Is* flag is true only when its string is neither null nor empty, e.g.
        /// ProjectDescription "" gives false. The empty setters discard any assigned value, so only
        /// the source string changes the flag.
        /// </summary>
        public bool IsProjectDescription { get { if (string.IsNullOrEmpty(ProjectDescription)) { return false; } return true; } set { } }
        public bool IsprojectSectors { get { if (string.IsNullOrEmpty(projectSectors)) { return false; } return true; } set { } }
        public bool IsCountry { get { if (string.IsNullOrEmpty(CountryName)) { return false; } return true; } set { } }

        public string ProjectId { get; set; }
        public int RowNumber { get; set; }
        public string ContactPerson { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }

        public int Index { get; set; }
        /// <summary>
        /// One-based counterpart of Index, e.g. Index 0 gives RealIndex 1.
        /// </summary>
        public int RealIndex { get { return Index + 1; } }
        public string CountryColors { get; set; }
        /// <summary>
        /// Reads and writes the JSON key "IsSendedRequest" under the C# name IsSended.
        /// </summary>
        [JsonProperty("IsSendedRequest")]
        public bool IsSended { get; set; }
        public bool IsBookmarked { get; set; }
        /// <summary>
        /// Returns "bookmark3.png" when IsBookmarked is true and "bookmark2.png" otherwise.
        /// </summary>
        public string BookmarkedImage { get { if (!IsBookmarked)  { return "bookmark2.png"; } return "bookmark3.png"; } }
        /// <summary>
        /// Mail1.png while a meeting request may be sent (IsSended), Mail2.png otherwise.
        /// </summary>
        public string SendImage { get { if (!IsSended) { return "Mail2.png"; } return "Mail1.png"; } }
        public bool IsNotAvailableForMeeting { get; set; }
        string requestText;
        public string RequestText { get { return requestText; } set { requestText = value; } }
        public int RegId { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
    }

    /// <summary>
    /// Holds two totals side by side: SummaryCount and DetailCount.
    /// </summary>
    public class Count
    {
        public int SummaryCount { get; set; }
        public int DetailCount { get; set; }
    }

    /// <summary>
    /// One container holding tabs, summaries, details, filter lists, buttons and counts; any list
    /// the payload omits stays null.
    /// </summary>
    public class ProjectOpportunitie
    {
        public List<TabDetail> TabDetails { get; set; }
        public List<ProjectSummaryDetail> ProjectSummaryDetails { get; set; }
        public List<ProjectDetail> ProjectDetail { get; set; }
        public List<Country> countries { get; set; }
        public List<Sector> Sectors { get; set; }
        public List<ButtonStyle> btnList { get; set; }
        public Count count { get; set; }
    }


    public class TabDetail
    {
        public string TabName { get; set; }
        public bool ShowContactDetail { get; set; }
        public int TabId { get; set; }
    }

    /// <summary>
    /// Maps SectorId and SectorName onto the FilterPopUpItem Id and Name; IsSelected is a selection
    /// flag that Country does not have.
    /// </summary>
    public class Sector : FilterPopUpItem
    {
        public int SectorId { get; set; }
        public string SectorName { get; set; }
        public override int Id => SectorId;
        public override string Name => SectorName;
        public bool IsSelected { get; set; }
    }

    public class Country : FilterPopUpItem
    {
        public int CountryId { get; set; }
        public string CountryName { get; set; }

        /// <summary>
        /// Id and Name simply forward CountryId and CountryName, so a Country can be used wherever
        /// a FilterPopUpItem is expected.
        /// </summary>
        public override int Id => CountryId;
        public override string Name => CountryName;
    }


    /// <summary>
    /// Country and RegId are nullable so they can be left unset, while Sector and ProjectId take
    /// several string values at once. PageIndex and PageSize set the paging window of a request.
    /// </summary>
    public class ProjectOpportunityDetailsINPut
    {
        public long EventId { get; set; }
        public int? Country { get; set; }
        public string[] Sector { get; set; }
        public string[] ProjectId { get; set; }
        public string CallFor { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public string CallForDataType { get; set; }
        public int DataListId { get; set; }

        /// <summary>
        /// The internal setter means only code in this assembly can assign RegId.
        /// </summary>
        public int? RegId { get; internal set; }
        public bool IsBookMarked { get; set; }
    }

    public class ButtonStyle
    {
        public string ButtonText { get; set; }
        public bool IsRedirect { get; set; }
        public string RedirectURL { get; set; }
        public bool IsActive { get; set; }
        public string WarningAlert { get; set; }
        public string ErrorAlert { get; set; }

    }
    /// <summary>
    /// Wraps a single list of ButtonStyle entries under the btnList property.
    /// </summary>
    public class buttonList
    {
        public List<ButtonStyle> btnList { get; set; }
    }
}
