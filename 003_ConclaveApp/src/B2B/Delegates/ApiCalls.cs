using ConclaveApp.B2B.Delegates.Model;
using ConclaveApp.Helpers;
using System.Threading.Tasks;

namespace ConclaveApp.Delegates
{
    internal static class ApiCalls
    {
        public static TabModel GetTabbedDetails(long EventId)
        {
            return NewClient.GetDataAsync<TabModel>("Delegate/GetDelegateTabDetail?EventId=" + EventId, null).GetAwaiter().GetResult();
        }
        public static DelegatesListModel GetDelegatesListModel(ApiParameterModel apiParameter)
        {
            return NewClient.PostDataAsync<ApiParameterModel, DelegatesListModel>(apiParameter, "B2BDelegate/GetB2BDelegateList", null).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The participant-type tabs and the download buttons shared by every tab.
        /// </summary>
        public static Task<Models.TabList> GetDelegateTabs(long EventId)
        {
            return NewClient.GetDataAsync<Models.TabList>("Delegate/GetDelegateTabDetail?EventId=" + EventId);
        }

        /// <summary>
        /// One page of a tab's delegates. Blocks: the paged list calls it on its worker thread.
        /// </summary>
        public static Models.DelegateMainModelApp GetDelegateData(ApiParameterModel apiParameter)
        {
            return NewClient.PostDataAsync<ApiParameterModel, Models.DelegateMainModelApp>(apiParameter, "B2BDelegate/GetB2BDelegateList").GetAwaiter().GetResult();
        }

        public static Task<Models.DelegatesModel> GetDelegateProfile(long EventId, int RegId)
        {
            return NewClient.GetDataAsync<Models.DelegatesModel>($"Delegate/GetDelegateProfile?EventId={EventId}&RegId={RegId}");
        }

        /// <summary>
        /// IsBookMark 1 sets and 0 removes the user's bookmark of a delegate (RegId) or, with
        /// RegId 0, of a project (ProjectId).
        /// </summary>
        public static Task BookMarkDelegate(int RegId, int IsBookMark, string EventId, int ProjectId = 0)
        {
            return NewClient.PostDataAsync<object, bool>(new { EventId, RegId, ProjectId, IsBookMark }, "Delegate/BookMarkDelegate");
        }

        /// <summary>
        /// Returns the link of a PDF of the given delegates. RegIds is either the chosen ids or
        /// "All" followed by the ids left out.
        /// </summary>
        public static Task<string> DownloadDelegateDataPdf(long EventId, string ParticipantTypeId, string[] RegIds, string CallFor, string CallFrom, string SearchText)
        {
            return NewClient.PostDataAsync<object, string>(new { EventId, ParticipantTypeId, RegIds, CallFor, CallFrom, SearchText }, "Delegate/DownloadDelegateDataPdf");
        }
    }
}
