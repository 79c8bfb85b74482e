using System;
using ConclaveApp.B2B.Requests.Models;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.B2B.Requests.Views
{
    /// <summary>
    /// Sends the user's decision on a meeting request ("Confirm" or "Cancel") with a reason,
    /// then goes back to the list, which reloads on appearing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CancelMeetingRequestPage : ContentPage
    {
        private readonly string _Action;
        private readonly ReceivedRequest _receivedRequest;

        public CancelMeetingRequestPage(string Action, ReceivedRequest receivedRequest)
        {
            InitializeComponent();
            _Action = Action;
            _receivedRequest = receivedRequest;
            Title = Action + " meeting";
            HeadingLabel.Text = Action + " the meeting with " + receivedRequest.FullName;
            MeetingOnLabel.Text = receivedRequest.SentOn;
            SubmitButton.Text = Action;
        }

        private async void SubmitButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A cancellation must say why; a confirmation may.
                if (_Action == "Cancel" && string.IsNullOrWhiteSpace(ReasonEditor.Text))
                {
                    await DisplayAlert("", "Please enter reason.", "ok");
                    return;
                }

                Indicator.IsVisible = true;
                JObject result = await ApiCalls.UpdateMeetingStatus(CommonData.EventId, _receivedRequest.Meeting_req_id, _Action, ReasonEditor.Text);
                if (result == null)
                {
                    await DisplayAlert("", CommonData.commonData.CustomError, "OK");
                    return;
                }

                await DisplayAlert("", (string)result["Message"], "OK");
                if ((bool?)result["ReturnStatus"] == true)
                {
                    // The detail page it may have come from shows the old state, so it goes too.
                    var stack = Navigation.NavigationStack;
                    if (stack.Count > 2 && stack[stack.Count - 2] is ReceivedRequestDetailPage detailPage)
                    {
                        Navigation.RemovePage(detailPage);
                    }
                    await Navigation.PopAsync();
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
    }
}
