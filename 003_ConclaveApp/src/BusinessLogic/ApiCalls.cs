/*
 * Thin wrappers over NewClient that name each server endpoint and build its query string or JSON
 * body; each method makes one call and hands back the deserialized result unchanged. Most return
 * the task for callers to await, but ForgetPassword and GetSectionDetail block with
 * GetAwaiter().GetResult(), so they must not run on a thread the awaited call needs. Ids go into
 * the query as numbers, and only the email in ConfirmEmail is escaped. Anonymous objects give the
 * posted bodies their property names, which must match what the server reads. The attendance calls
 * take the event from CommonData.EventId instead of a parameter.
 */
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using ConclaveApp.ProjectsOpportunities.Models;
using ConclaveApp.TCFModal;
using ElraLix.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ConclaveApp.BusinessLogic
{
    public static class ApiCalls
    {
        // ---- login, start, menu ----

        public static Task<UserDetails> LogIn(string Email, string Password)
        {
            // The anonymous type's property names Email and Password become the JSON field names,
            // so renaming the parameters changes the request.
            return NewClient.PostDataAsync<object, UserDetails>(new { Email, Password }, "Account/LogIn");
        }

        public static Task<LogInView> GetLogInView(long EventId)
        {
            return NewClient.GetDataAsync<LogInView>($"Account/GetLogInView?EventId={EventId}");
        }

        public static Task<List<ConfirmEmailDetail>> ConfirmEmail(string Email)
        {
            // EscapeDataString keeps characters such as + and @ from breaking the query, so a+b@x
            // is sent as a%2Bb%40x; a null email becomes an empty parameter.
            return NewClient.GetDataAsync<List<ConfirmEmailDetail>>($"Account/ConfirmEmail?Email={Uri.EscapeDataString(Email ?? "")}");
        }

        public static bool ForgetPassword(int RegId)
        {
            // Blocks the calling thread, as the login page uses the result directly.
            return NewClient.GetDataAsync<bool>($"Account/ForgetPassword?RegId={RegId}").GetAwaiter().GetResult();
        }

        public static Task<bool> updateLoginStatus(int UserId, int Status)
        {
            return NewClient.GetDataAsync<bool>($"Account/UpdateLoginStatus?UserId={UserId}&Status={Status}");
        }

        public static List<SectionDetail> GetSectionDetail(long EventId)
        {
            // Blocks the calling thread; DrawerPage calls it inside Task.Run.
            return NewClient.GetDataAsync<List<SectionDetail>>($"Common/GetSectionDetail?EventId={EventId}").GetAwaiter().GetResult();
        }

        public static Task<DashBordData> GetDashBordData(long EventId)
        {
            return NewClient.GetDataAsync<DashBordData>($"Common/GetDashBordData?EventId={EventId}");
        }

        public static Task<CustomStyles> GetCustomStyles(long EventId)
        {
            return NewClient.GetDataAsync<CustomStyles>($"Common/GetCustomStyles?EventId={EventId}");
        }

        /// <summary>
        /// Platform is inserted without escaping, so it must already be URL-safe.
        /// </summary>
        public static Task<VersionCheckModel> GetAppVersion(string Platform)
        {
            return NewClient.GetDataAsync<VersionCheckModel>($"Common/GetAppVersion?Platform={Platform}");
        }

        /// <summary>
        /// This sends the DeviceInformation object itself as the body, so that type's property
        /// names form the JSON.
        /// </summary>
        public static Task<bool> InsertDeviceDetails(DeviceInformation deviceInformation)
        {
            return NewClient.PostDataAsync<DeviceInformation, bool>(deviceInformation, "Common/InsertDeviceDetails");
        }

        // ---- event information ----

        public static Task<EventDetail> GetEventDetails(long EventId)
        {
            return NewClient.GetDataAsync<EventDetail>($"Event/GetEventDetails?EventId={EventId}");
        }

        public static Task<VenueDetails> GetVenuDetails(long EventId)
        {
            return NewClient.GetDataAsync<VenueDetails>($"Event/GetVenuDetails?EventId={EventId}");
        }

        public static Task<ContactDetails> GetContactDetails(long EventId)
        {
            return NewClient.GetDataAsync<ContactDetails>($"Event/GetContactDetails?EventId={EventId}");
        }

        public static Task<List<PhotoGalleryItem>> GetPhotoGallery(PhotoGaleryInput input)
        {
            return NewClient.PostDataAsync<PhotoGaleryInput, List<PhotoGalleryItem>>(input, "Event/GetPhotoGallery");
        }

        public static Task<List<RealModelSponser>> GetSponsors(long EventId)
        {
            return NewClient.GetDataAsync<List<RealModelSponser>>($"Event/GetSponsors?EventId={EventId}");
        }

        public static Task<List<Notifications>> GetNotification(NotificationInput input)
        {
            return NewClient.PostDataAsync<NotificationInput, List<Notifications>>(input, "Notification/GetNotification");
        }

        public static Task<ProfileDetails> GetProfileDetails(int ContactId)
        {
            return NewClient.GetDataAsync<ProfileDetails>($"Profile/GetProfileDetails?ContactId={ContactId}");
        }

        public static Task<ProjectOpportunitie> GetProjectOpportunitieData(ProjectOpportunityDetailsINPut input)
        {
            return NewClient.PostDataAsync<ProjectOpportunityDetailsINPut, ProjectOpportunitie>(input, "ProjectOpportunities/GetProjectOpportunitieData");
        }

        /// <summary>
        /// The link of a PDF of the projects asked for (ProjectId: ids, or "All" and the ids left out).
        /// </summary>
        public static Task<string> GetProjectOpportunitieDetailPdf(ProjectOpportunityDetailsINPut input)
        {
            return NewClient.PostDataAsync<ProjectOpportunityDetailsINPut, string>(input, "ProjectOpportunities/GetProjectOpportunitieDetailPdf");
        }

        public static Task<List<ButtonDetail>> GetAttendanceButtonDetails(long EventId, int Type)
        {
            return NewClient.GetDataAsync<List<ButtonDetail>>($"Attendance/GetAttendanceButtonDetails?EventId={EventId}&Type={Type}");
        }

        public static Task<DelegateAttendanceProfile> GetDelegateAttendanceProfile(int UserId, int ScanFor)
        {
            // EventId is read from CommonData.EventId when the call is made, so it must be set
            // before then.
            return NewClient.GetDataAsync<DelegateAttendanceProfile>($"Attendance/GetDelegateAttendanceProfile?EventId={CommonData.EventId}&UserId={UserId}&ScanFor={ScanFor}");
        }

        public static Task<AttendanceOutPut> SaveAttendance(int UserId, bool AttendanceStatus, int ScanFor)
        {
            // The first body field is named EventId because an anonymous type names a member after
            // the property it accesses.
            return NewClient.PostDataAsync<object, AttendanceOutPut>(new { CommonData.EventId, UserId, AttendanceStatus, ScanFor }, "Attendance/SaveAttendance");
        }

        public static Task<List<MeetingAttendance>> GetMeetingAttendance(int PageIndex, int PageSize)
        {
            // PageIndex and PageSize go straight into the query, and the result is one page of the
            // list.
            return NewClient.GetDataAsync<List<MeetingAttendance>>($"Attendance/GetMeetingAttendanceList?EventId={CommonData.EventId}&PageIndex={PageIndex}&PageSize={PageSize}");
        }
    }
}
