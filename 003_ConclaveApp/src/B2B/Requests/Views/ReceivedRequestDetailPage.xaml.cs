/*
 * Shows a received meeting request by binding the page's main layout to it, then sends the
 * Confirm, Cancel and Reschedule buttons to follow-up pages that carry that same request.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.B2B.Requests.Models;

namespace ConclaveApp.B2B.Requests.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedRequestDetailPage : ContentPage
    {
        private ReceivedRequest _receivedRequest;

        internal ReceivedRequestDetailPage(ReceivedRequest receivedRequest)
        {
            InitializeComponent();
            // Only MainStack gets the binding context, so every XAML binding inside it reads from
            // this request, and the field keeps it for the button handlers.
            MainStack.BindingContext = _receivedRequest = receivedRequest;
        }

        private void Accept_Clicked(object sender, EventArgs e)
        {
            if (_receivedRequest != null)
            {
                // Confirm and Cancel open the same page and differ only in the action text passed.
                Navigation.PushAsync(new CancelMeetingRequestPage("Confirm", _receivedRequest));
            }
        }

        private void Reject_Clicked(object sender, EventArgs e)
        {
            if (_receivedRequest != null)
            {
                Navigation.PushAsync(new CancelMeetingRequestPage("Cancel", _receivedRequest));
            }
        }

        private void Reschedule_Clicked(object sender, EventArgs e)
        {
            if (_receivedRequest != null)
            {
                // The send page takes a delegate, so a minimal one is built from the request's
                // name and Id.
                Navigation.PushAsync(new B2B.Views.SendMeetingRequestPage(new ConclaveApp.Delegates.Models.DelegatesModel { FullName = _receivedRequest.FullName, RegId = Convert.ToInt32(_receivedRequest.Id) }, true, _receivedRequest.Meeting_req_id));
            }
        }
    }
}
