/*
 * Shows the meeting requests of one status as a paged list and routes taps on each row to confirm,
 * cancel, reschedule or detail pages. The constructor maps the status to a title and installs a
 * page loader that fetches the whole list from ApiCalls on the first page only. Loading runs
 * through the base list page, which calls LoadDataAsync and so RefreshDataAsync.
 */
using System;
using System.Threading.Tasks;
using ConclaveApp.B2B.Models;
using ConclaveApp.B2B.Requests.Models;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.B2B.Views;
using ConclaveApp.Delegates.Models;
using PagingList;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.CustomRenderers;

namespace ConclaveApp.B2B.Requests.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedRequestPage : BaseListViewPage
    {
        protected override PagingList.IndexedListView BaseMainListView { get { return this.MainList; } }
        protected override Func<int, System.Threading.CancellationTokenSource, System.Collections.Generic.IEnumerable<PagingList.IIndexedItemsSource>> ItemSourceFunc { get; }

        public ReceivedRequestPage(MeetingStatusType statusType)
        {
            InitializeComponent();
            SetTitle(statusType.ToString());
            // Only page index 1 returns data, so later pages get null and the full list comes from
            // a single call. Errors are reported to AppCenter and yield null instead of escaping.
            ItemSourceFunc += (pageIndex, token) =>
            {
                try
                {
                    if (pageIndex == 1)
                    return ApiCalls.GetMeetingList(Convert.ToString(CommonData.EventId),statusType.ToString()).BaseDelegateModel;
                    else
                    return null;
                      }
                catch(Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                    return null; 
                }
            };
            // Runs after ItemSourceFunc is assigned, so the list setup has a loader to call.
            SetupPagingListView();
        }

        /// <summary>
        /// Matches the enum's name text; for example Pending gives "Awaiting your approval". Any
        /// other status leaves Title unchanged.
        /// </summary>
        void SetTitle(string statusType)
        {
            switch (statusType)
            {
                case "Accepted":
                     Title = "Scheduled meetings";
                    break;
                case "Rejected":
                    Title = "Cancel meetings";
                    break;
                case "Pending":
                    Title = "Awaiting your approval";
                    break;
                case "SentRequest":
                    Title = "Pending for approval";
                    break;
                default:
                    break;
            }
        }
        protected override void OnAppearing()
        {
            // Set on every appearance, just before the base page handles it.
            IsFirstTime = true;
            base.OnAppearing();
        }
        protected override async Task LoadDataAsync()
        {
            try
            {
                await RefreshDataAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        void Accepted_Tapped(object sender, EventArgs e)
        {
            // The tapped image's binding context is the row's request; anything else gives null
            // and the tap does nothing.
            var itemData = (sender as StorageImage).BindingContext as ReceivedRequest;
            if (itemData != null)
                Navigation.PushAsync(new CancelMeetingRequestPage("Confirm", itemData));
        }
        void Rejected_Tapped(object sender, EventArgs e)
        {
            var itemData = (sender as StorageImage).BindingContext as ReceivedRequest;
            if (itemData != null)
                Navigation.PushAsync(new CancelMeetingRequestPage("Cancel", itemData));
        }

        void Reschedule_Tapped(object sender, EventArgs e)
        {
            var itemData = (sender as StorageImage).BindingContext as ReceivedRequest;
            if (itemData != null)
                Navigation.PushAsync(new SendMeetingRequestPage(new DelegatesModel { FullName = itemData.FullName, RegId = Convert.ToInt32(itemData.Id) }, true, itemData.Meeting_req_id));
        }

        async void MainList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is ReceivedRequest req)
            {
                await this.Navigation.PushAsync(new ReceivedRequestDetailPage(req));
                // Clearing the selection lets the same row open again; the null this raises fails
                // the type check and is ignored.
                MainList.SelectedItem = null;
            }
        }
    }
}
