/*
 * Sends a new B2B meeting request to a delegate, or reschedules an existing one. Each time the
 * page appears it loads the event's meeting dates. Picking a date fetches that day's slots for the
 * delegate, and picking a slot checks venues before unlocking the agenda editor. The chosen date
 * and slot id are kept in fields between these handlers, so the pickers must be used in order:
 * date, then time. The send button checks the inputs, saves the meeting, and then navigates in a
 * way that depends on the reschedule flag.
 */
using ConclaveApp.B2B.Models;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Delegates.Models;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using ConclaveApp.Views;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.B2B.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendMeetingRequestPage : ContentPage
    {
        const string NoSlotsMessage = "No Allocated B2B Slots Available on this day";
        const string SlotsAvailableMessage = "Allocated B2B Slots Available on this day";
        /// <summary>
        /// Holds the dates returned by the last load; its date list feeds the date picker.
        /// </summary>
        MeetingRequestModel MeetingRequest;
        readonly DelegatesModel _delegateModel;
        /// <summary>
        /// MeetingDate and SlotId are set by the picker handlers and read later by the send
        /// handler.
        /// </summary>
        DateTime MeetingDate;
        long SlotId;
        long VenueId;
        bool _isReschedule;
        /// <summary>
        /// Stays 0 unless the caller passes an existing meeting id; it is forwarded unchanged to
        /// the save call.
        /// </summary>
        int _MeetingId;
        public SendMeetingRequestPage(DelegatesModel delegateModel, bool isReschedule = false, int MeetingId = 0)
        {
            InitializeComponent();
            // One chained assignment both stores the reschedule flag and shows the Message element
            // only when rescheduling.
            Message.IsVisible = _isReschedule = isReschedule;
            FullNameLabel.Text = delegateModel.FullName;
            _MeetingId = MeetingId;
            _delegateModel = delegateModel;

            // Subscribing to Appearing rather than calling once means the dates reload every time
            // the page comes back into view, for example after a pushed page is popped.
            this.Appearing += async (s, e) => { await LoadData(); };

        }

        /// <summary>
        /// On a null response it returns without touching the picker, so earlier dates stay. The
        /// finally block hides the indicator even on that early return or an error.
        /// </summary>
        async Task LoadData()
        {
            try
            {
                Indicator.IsVisible = true;

                MeetingRequest = await ApiCalls.GetMeetingRequestDates(CommonData.EventId);
                if (MeetingRequest == null)
                {
                    return;
                }
                DatePicker.ItemsSource = MeetingRequest.MeetingRequestDates;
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

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }

        private async void DatePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The time picker and editor are disabled first, so choices from the previous date
                // cannot be used until slots for the new date arrive.
                timePicker.IsEnabled = editor.IsEnabled = false;
                timePicker.SelectedItem = VenuePicker.SelectedItem = -1;
                AvailblityLabel.IsVisible = true;
                MeetingRequestDateModel model = DatePicker.SelectedItem as MeetingRequestDateModel;
                if (model != null)
                {
                    Indicator.IsVisible = true;
                    MeetingDate = model.Date;
                    // Only the date part is sent, and the slots are looked up for this delegate's
                    // RegId.
                    MeetingSlotModels slots = await ApiCalls.GetSlots(CommonData.EventId, model.Date.Date, _delegateModel.RegId);
                    // On a null result the label turns red and the handler returns, leaving the
                    // time picker disabled.
                    if (slots == null)
                    {
                        AvailblityLabel.TextColor = Color.Red;
                        MessageAvailbleLabel.Text = "Unable to retrieve slots";
                        return;
                    }
                    // The time picker is filled only when slots are available and the list is
                    // non-empty. If IsAvailable is true with zero slots, the label still says
                    // slots are available but the picker stays disabled.
                    if (slots.IsAvailable && slots.MeetingSlotModel.Count > 0)
                    {
                        timePicker.ItemsSource = slots.MeetingSlotModel;
                        timePicker.IsEnabled = true;
                    }
                    // Uses the app-wide MainColor resource for the available case.
                    AvailblityLabel.TextColor = slots.IsAvailable ? (Color)(Application.Current).Resources["MainColor"] : Color.Red;
                    MessageAvailbleLabel.Text = slots.IsAvailable ? SlotsAvailableMessage : NoSlotsMessage;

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

        private async void TimePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                editor.IsEnabled = false;

                Indicator.IsVisible = true;
                MeetingSlotModel model = timePicker.SelectedItem as MeetingSlotModel;
                if (model != null)
                {
                    // SlotId is stored before the venue check, so it holds the chosen slot even
                    // when the editor stays locked.
                    SlotId = model.SlotId;
                    VenueModel venueModel = await ApiCalls.GetVenue(CommonData.EventId, model.SlotDate.Date, model.SlotId);
                    // The agenda editor unlocks only if at least one venue is reported available
                    // for this slot.
                    if (venueModel.IsAvailable && venueModel.MeetingVenueModel.Count > 0)
                    {
                        editor.IsEnabled = true;
                    }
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

        private void VenuePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Disables the send button and editor until a venue item is confirmed. Only then
                // is VenueId stored and the editor re-enabled.
                editor.IsEnabled = SendButton.IsEnabled = false;
                Indicator.IsVisible = true;
                MeetingVenue model = VenuePicker.SelectedItem as MeetingVenue;
                if (model != null)
                {
                    VenueId = model.VenueId;
                    editor.IsEnabled = true;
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

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private async void SendButton_Clicked(object sender, EventArgs e)
        {
            // Messages are collected rather than shown one at a time, so a user with no date and
            // an empty agenda sees both lines in one alert.
            string ErrorMessage = string.Empty;
            try
            {
                if (DatePicker.SelectedIndex == -1)
                {
                    ErrorMessage += "Please select date.\n";
                }
                if (timePicker.SelectedIndex == -1)
                {
                    ErrorMessage += "Please select time.\n";
                }
                // Whitespace-only text counts as an empty agenda.
                if (string.IsNullOrWhiteSpace(editor.Text))
                {
                    ErrorMessage += "Please enter meeting agenda.";
                }
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    await DisplayAlert("", ErrorMessage, "ok");
                    return;
                }

                Indicator.IsVisible = true;
                // Sends the reschedule flag, event, logged-in user, delegate, meeting date,
                // agenda, slot, a fixed 0, today's date and the meeting id.
                JObject resultModel = await ApiCalls.SaveB2BMeeting(_isReschedule, CommonData.EventId, LoginHelper.LogInModel.UserName,
                        _delegateModel.RegId, MeetingDate.Date, editor.Text, SlotId, 0, DateTime.Now.Date, _MeetingId
                        );

                if (resultModel == null) return;

                var properties = resultModel.Properties()?.ToList();
                if (properties == null) return;

                // The status and message are read by property name from the JSON response.
                var status = (bool)properties.FirstOrDefault(x => x.Name == "ReturnStatus")?.Value;
                var message = (string)properties.FirstOrDefault(x => x.Name == "Message")?.Value;
                await DisplayAlert("", message, "OK");
                // When rescheduling, the B2B menu page is shown after the alert whatever the
                // status. A new request pops the page only on success, so on failure the user
                // stays on the page to try again.
                if (_isReschedule)
                {
                    await DrawerPage.SetDetailPageAsync(DrawerPage.GetPageAsync(new HomeMenuItem { Id = MenuItemType.B2B, Title = "B2B" }));
                }
                else
                {
                    if (status) await Navigation.PopAsync();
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
