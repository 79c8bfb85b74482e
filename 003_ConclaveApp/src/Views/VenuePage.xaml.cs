/*
 * Shows the venue for the current event and offers actions on it. LoadDataAsync fetches the venue
 * once, binds it to MainStack and stores it in VenueModel, which each tap handler then reads for
 * the phone number or coordinates. One tap toggles optionsStack, and the map and ride-booking
 * handlers hide it again in finally, whether launching worked or not. Each handler catches its own
 * exceptions and reports them to the error tracker instead of letting them reach the UI.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VenuePage : BaseContentPage
    {
        /// <summary>
        /// Set only by LoadDataAsync; it stays null until a load succeeds, and the handlers below
        /// read it without a null check.
        /// </summary>
        VenueDetails VenueModel;
        public VenuePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The indicator shows for the length of the fetch, and finally hides it even when the call
        /// throws, so a failed load leaves the spinner off and MainStack unbound.
        /// </summary>
        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                VenueModel = await ApiCalls.GetVenuDetails(CommonData.EventId);
                // Binding on MainStack lets its child controls read the model's properties by name
                // through the inherited context.
                MainStack.BindingContext = VenueModel;
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
            finally
            {
              
                Indicator.IsVisible = false;
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // If loading failed, VenueModel is null here, and the resulting exception is
                // caught and tracked like any other.
                GeneralMethods.DialPhoneNumber(VenueModel.VenueContactNumber);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex); 
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                // Flips the options panel; the map and ride handlers close it again after use.
                if (optionsStack.IsVisible)
                    optionsStack.IsVisible = false;
                else
                    optionsStack.IsVisible = true;
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            
         
        }

        /// <summary>
        /// Declared async void because it is an event handler; awaiting OpenMap means finally hides
        /// the panel only after the map call finishes or fails.
        /// </summary>
        private async void MapClicked(object sender,EventArgs e)
        {
            try
            {
                await GeneralMethods.OpenMap(VenueModel.Latitude, VenueModel.Longitude);
            }
            catch(Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                optionsStack.IsVisible = false;
            }
        }

        private  void UberClicked(object sender, EventArgs e)
        {
            try
            {
                var destinationLatitude = VenueModel.Latitude;
                var destinationLongitude = VenueModel.Longitude;

                var uri = string.Empty;

                // iOS gets a web link, and other platforms get the app's own URI scheme; if
                // opening either throws, the catch opens the web link instead.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    uri = $"https://m.uber.com/ul/?action=setPickup&dropoff[latitude]={destinationLatitude}&dropoff[longitude]={destinationLongitude}&dropoff[nickname]=TajPadmoji&dropoff[formatted_address]=TajPadmoji";
                }
                else
                {
                    uri = $"uber://?action=setPickup&dropoff[latitude]={destinationLatitude}&dropoff[longitude]={destinationLongitude}&dropoff[nickname]=TajPadmoji&dropoff[formatted_address]=TajPadmoji";
                }
              
               
                Device.OpenUri(new Uri(uri));
            }
            catch (Exception ex)
            {
                double destinationLatitude=VenueModel.Latitude;
                double destinationLongitude=VenueModel.Longitude;
                // This is the same web link as the iOS branch, so a failed scheme launch still
                // reaches booking.
                Device.OpenUri(new Uri($"https://m.uber.com/ul/?action=setPickup&dropoff[latitude]={destinationLatitude}&dropoff[longitude]={destinationLongitude}&dropoff[nickname]=TajPadmoji&dropoff[formatted_address]=TajPadmoji"));
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                optionsStack.IsVisible = false;
            }
        }

        private void OlaClicked(object sender,EventArgs e)
        {
            try
            {
                var destinationLatitude = VenueModel.Latitude;
                var destinationLongitude = VenueModel.Longitude;

                var uri = string.Empty;
                
                // The same split as the handler above: iOS gets a web link, and other platforms
                // get the app scheme.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    uri = $"https://book.olacabs.com/?drop_lat={destinationLatitude}&drop_lng={destinationLongitude}";
                }
                else
                {
                    uri = $"olacabs://app/launch?lat=12.935&lng=77.614&category=luxury_sedan&utm_source=12343&drop_lat={destinationLatitude}&drop_lng={destinationLongitude}";
                }
                 
                Device.OpenUri(new Uri(uri));
            }
            catch(Exception ex)
            {
                double destinationLatitude = VenueModel.Latitude;
                double destinationLongitude = VenueModel.Longitude;
                // The web fallback is opened whatever the failure was, before the error is
                // tracked.
                Device.OpenUri(new Uri($"https://book.olacabs.com/?drop_lat={destinationLatitude}&drop_lng={destinationLongitude}"));
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                optionsStack.IsVisible = false;
            }
        }
    }
}
