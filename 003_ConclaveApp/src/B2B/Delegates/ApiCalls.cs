using ConclaveApp.B2B.Delegates.Model;
using ConclaveApp.Helpers;

namespace ConclaveApp.B2B.Delegates
{
    internal static class ApiCalls
    {
        public static TabModel GetTabbedDetails(long EventId)
        {
            return NewClient.GetDataAsync<TabModel>("Delegate/GetDelegateTabDetail?EventId=" + EventId, null).GetAwaiter().GetResult();
        }
        public static DelegatesListModel GetDelegatesListModel(ApiParamaterModel apiParamater)
        {
            return NewClient.PostDataAsync<ApiParamaterModel, DelegatesListModel>(apiParamater, "B2BDelegate/GetB2BDelegateList", null).GetAwaiter().GetResult();
        }
    }
}
