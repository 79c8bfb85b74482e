/*
 * Loads the contact details for CommonData.EventId through ApiCalls, keeps them in Contact and
 * binds them to MainStack, showing Indicator only while the call runs. A failing call is passed to
 * TrackError and is not rethrown. The tap handlers read the stored Contact, so taps made before
 * the load finishes, or after a failed load, do nothing.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    /// <summary>
    /// The event's contact details; the phone number dials, the e-mail opens a new mail.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUs : BaseContentPage
    {
        ContactDetails Contact;

        public ContactUs()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                Contact = await ApiCalls.GetContactDetails(CommonData.EventId);
                MainStack.BindingContext = Contact;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally
            {
                // This runs in finally, so the indicator is hidden after a failure as well as
                // after a success.
                Indicator.IsVisible = false;
            }
        }

        private void Phone_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A phone number that is blank or only spaces is not dialled; an error while
                // dialling is tracked and the tap has no effect.
                if (!string.IsNullOrWhiteSpace(Contact?.PhoneNumber))
                    Contact.PhoneNumber.DialPhoneNumber();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }

        private void Email_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Contact?.Email))
                    Contact.Email.OpenMailToSend();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }
    }
}
