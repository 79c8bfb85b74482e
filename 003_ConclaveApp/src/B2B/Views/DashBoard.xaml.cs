/*
 * The B2B dashboard page fetches its model from the server and binds it as the page's
 * BindingContext, keeping the previous data when the call returns null. Tapping a meeting status
 * opens the request list for that status. Other taps open the coordinators' SMS and email list or
 * My Schedule, and coordinator rows dial or compose mail from their bound Coordinator. Errors from
 * loading and navigation go to TrackError and are not shown to the user.
 */
using ConclaveApp.B2B.MySchedule.Views;
using ConclaveApp.B2B.Requests.Views;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.B2B.Views
{
    /// <summary>
    /// The B2B menu page: the user's delegate type and availability, the meeting counts by
    /// status, the coordinators' messages, My Schedule and the coordinators.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoard : BaseContentPage
    {
        public DashBoard()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The counts change with every request and decision, so it reloads each time.
            IsFirstTime = true;
            base.OnAppearing();
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                // The indicator is hidden in finally, so it goes away even when the request
                // throws.
                Indicator.IsVisible = true;
                Models.DashBoard dashBoard = await ApiCalls.GetDashBoard(CommonData.EventId);
                // A null model leaves the earlier BindingContext and its counts on screen.
                if (dashBoard != null)
                {
                    BindingContext = dashBoard;
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        private async void StatusList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (e.SelectedItem is Models.MeetingStatus meetingStatus)
                {
                    // Clearing the selection first lets the same status be tapped again after
                    // returning; this raises ItemSelected again with a null item, which the type
                    // check above ignores.
                    StatusList.SelectedItem = null;
                    await Navigation.PushAsync(new ReceivedRequestPage(meetingStatus.StatusType));
                }
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private async void CoordinatorInfo_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new SmsAndEmailList());
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private async void MySchedule_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new MySchedulePage());
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private void Call_Tapped(object sender, EventArgs e)
        {
            // The tapped view's BindingContext is the coordinator row it sits in; a tap without
            // one does nothing.
            if ((sender as View)?.BindingContext is Models.Coordinator coordinator)
            {
                coordinator.Mobile.DialPhoneNumber();
            }
        }

        private void Mail_Tapped(object sender, EventArgs e)
        {
            if ((sender as View)?.BindingContext is Models.Coordinator coordinator)
            {
                coordinator.Email.OpenMailToSend();
            }
        }
    }
}
