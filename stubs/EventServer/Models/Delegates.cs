// Stand-in for the event API's delegate records (data.json "ParticipantTypes", "DelegateDownloadButtons", "Delegates");
// answer fields named as the app's Delegates models (TabList, BtnList, DelegatesModel, DelegateMainModelApp, MeetingTimeModel).
using System.Collections.Generic;
using System.Text.Json;

namespace EventServer.Models
{
    // A participant type: one tab of the delegate list (TabId is sent back as ParticipantTypeId).
    public class ParticipantType
    {
        public int TabId { get; set; }
        public string RegType { get; set; }
        public string DisplayName { get; set; }
    }

    // A download button of the delegate list: [0] asks for the list (CallFor ""), [1] for the profiles (CallFor "Profile").
    public class DelegateButton
    {
        public string ButtonText { get; set; }
        public bool IsRedirect { get; set; }
        public string RedirectURL { get; set; }
        public bool IsActive { get; set; }
        public string WarningAlert { get; set; }
        public string ErrorAlert { get; set; }
    }

    // Answer of Delegate/GetDelegateTabDetail.
    public class DelegateTabs
    {
        public List<ParticipantType> tabList { get; set; }
        public List<DelegateButton> buttonList { get; set; }
    }

    // A delegate as stored. FullPathPhoto: a file name in assets/media/ (answers give its Event/Media link).
    public class DelegateRecord
    {
        public int RegId { get; set; }
        public int ParticipantTypeId { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Country { get; set; }
        public string IndustryMainSector { get; set; }
        public string Industry { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public string Email { get; set; }
        public string FullPathPhoto { get; set; }
        public bool IsNotAvailableForMeeting { get; set; }
        public string PersonalProfile { get; set; }
        public string CompanyProfile { get; set; }
        public string MeetingObjective { get; set; }
    }

    // One delegate as the app reads it, with the caller's flags.
    public class DelegateRow
    {
        public int RegId { get; set; }
        public string Name { get; set; }
        public string RegType { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Industry { get; set; }
        public string IndustryMainSector { get; set; }
        public string PersonalProfile { get; set; }
        public string CompanyProfile { get; set; }
        public string Country { get; set; }
        public string Photo { get; set; }
        public string FullPathPhoto { get; set; }
        public string MeetingObjective { get; set; }
        public bool IsSendedRequest { get; set; }
        public bool IsBookmarked { get; set; }
        public bool IsNotAvailableForMeeting { get; set; }
        public string RequestText { get; set; }
        public string Mobile { get; set; }
        public bool IsMobileVisible { get; set; }
        public bool IsVisibleMeetingBookMark { get; set; }
        public bool IsAttendingEvent { get; set; }
        public bool IsAttendingMeeting { get; set; }
        public string ProjectCount { get; set; }
    }

    // Body of B2BDelegate/GetB2BDelegateList (the app's ApiParameterModel).
    public class DelegateListInput
    {
        public long EventId { get; set; }
        public long ParticipantTypeId { get; set; }
        public bool IsShortList { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public string Sector { get; set; }
        public bool? AttedanceType { get; set; }
        public long PageIndex { get; set; }
        public string EventDate { get; set; }
        public long PageSize { get; set; }
    }

    // Answer of B2BDelegate/GetB2BDelegateList (the app's DelegateMainModelApp).
    public class DelegateListAnswer
    {
        public List<DelegateRow> B2BdelegateModelApp { get; set; }
        public int ListCount { get; set; }
    }

    // Body of Delegate/DownloadDelegateDataPdf. EventId and ParticipantTypeId are read as number or string.
    public class DelegatePdfInput
    {
        public JsonElement EventId { get; set; }
        public JsonElement ParticipantTypeId { get; set; }
        public string[] RegIds { get; set; }
        public string CallFor { get; set; }
        public string CallFrom { get; set; }
        public string SearchText { get; set; }
    }

    public class MeetingTime
    {
        public string Date { get; set; }
        public string Time { get; set; }
    }
}
