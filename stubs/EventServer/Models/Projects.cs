// Stand-in for the event API's project opportunities records (data.json "ProjectTabs", "Countries", "Sectors",
// "Projects"); field names as the app's ProjectsOpportunities models.
using System.Collections.Generic;

namespace EventServer.Models
{
    public class ProjectTab
    {
        public string TabName { get; set; }
        public bool ShowContactDetail { get; set; }
        public int TabId { get; set; }
    }

    public class ProjectCountry
    {
        public int CountryId { get; set; }
        public string CountryName { get; set; }
    }

    public class ProjectSector
    {
        public int SectorId { get; set; }
        public string SectorName { get; set; }
    }

    // A project as stored: its country and sectors by id, its contact (a delegate, RegId) inline.
    public class Project
    {
        public int ProjectId { get; set; }
        public int CountryId { get; set; }
        public List<int> SectorIds { get; set; } = new List<int>();
        public string ProjectDescription { get; set; }
        public string ProjectValue { get; set; }
        public int RegId { get; set; }
        public string ContactPerson { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
        public bool IsNotAvailableForMeeting { get; set; }
    }

    // Body of ProjectOpportunities/* (the app's ProjectOpportunityDetailsINPut).
    public class ProjectsInput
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
        public int? RegId { get; set; }
        public bool IsBookMarked { get; set; }
    }

    // Answer of GetProjectOpportunitieData (the app's ProjectOpportunitie); lists not asked for stay null.
    public class ProjectsAnswer
    {
        public List<ProjectTab> TabDetails { get; set; }
        public List<ProjectSummaryRow> ProjectSummaryDetails { get; set; }
        public List<ProjectRow> ProjectDetail { get; set; }
        public List<ProjectCountry> countries { get; set; }
        public List<ProjectSector> Sectors { get; set; }
        public ProjectCount count { get; set; }
    }

    public class ProjectCount
    {
        public int SummaryCount { get; set; }
        public int DetailCount { get; set; }
    }

    public class ProjectSummaryRow
    {
        public string ProjectSector { get; set; }
        public int Count { get; set; }
        public string CountryName { get; set; }
        public int SectorId { get; set; }
    }

    // One project row as the app reads it (ProjectId as a numeric string, per-user IsBookmarked).
    public class ProjectRow
    {
        public string ProjectId { get; set; }
        public int RowNumber { get; set; }
        public string Country { get; set; }
        public string CountryName { get; set; }
        public string ProjectDescription { get; set; }
        public string projectSectors { get; set; }
        public string ProjectValue { get; set; }
        public bool IsBookmarked { get; set; }
        public bool IsSendedRequest { get; set; }
        public bool IsNotAvailableForMeeting { get; set; }
        public string RequestText { get; set; }
        public int RegId { get; set; }
        public string ContactPerson { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
    }
}
