/*
 * Shows one delegate's profile for the current event and lets the user bookmark the delegate or
 * open a meeting request. GetDetail uses the registration id from the constructor and runs on
 * every appearance. It stores the result both as MainStack's binding context and in delegateModel.
 * Both tap handlers then work from that loaded data, and each handler sends failures to error
 * tracking instead of rethrowing them.
 */
using ConclaveApp.B2B.Views;
using ConclaveApp.Delegates.Models;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using ConclaveApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.CommonUtilities;

namespace ConclaveApp.Delegates.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelegateProfilePage : ContentPage
    {
        DelegatesModel delegateModel;
        int regId;
        /// <summary>
        /// IsVisibleMeetingBookMark defaults to true; passing false hides the IsMeetingBookMark
        /// element.
        /// </summary>
        public DelegateProfilePage(int RegId, bool IsVisibleMeetingBookMark = true)
        {
            InitializeComponent();
            IsMeetingBookMark.IsVisible = IsVisibleMeetingBookMark;
            regId = RegId;
        }      
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the page appears, so returning to the page reloads the profile.
            await GetDetail();
        }
        public async Task GetDetail()
        {
            try
            {
                Indicator.IsVisible = true;
                var profile = await ApiCalls.GetDelegateProfile(CommonData.EventId, regId);
                // A null profile leaves the previous binding context and delegateModel unchanged.
                if (profile != null)
                {
                    MainStack.BindingContext = delegateModel = profile;

                }
            }
            catch (Exception e)
            {
                AppCenterMethods.TrackError(e);
            }
            finally
            {
                // Runs on success and on failure, so the indicator is hidden once the load ends
                // either way.
                Indicator.IsVisible = false;
            }
        }
      
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                var bookmarkImage = sender as CustomRenderers.StorageImage;
                var tappedDelegate = bookmarkImage.BindingContext as DelegatesModel;
                if (tappedDelegate != null)
                {
                    // The flag is flipped before the server call, and the new state is sent as 1
                    // for bookmarked or 0 for not bookmarked.
                    tappedDelegate.IsBookmarked = !tappedDelegate.IsBookmarked;
                    await ApiCalls.BookMarkDelegate(tappedDelegate.RegId, tappedDelegate.IsBookmarked ? 1 : 0, Convert.ToString(CommonData.EventId));
                    bookmarkImage.Source = tappedDelegate.IsBookmarked ? "bookmark3.png" : "bookmark2.png";
                    // Only adding a bookmark shows an alert; removing one is silent.
                    if (tappedDelegate.IsBookmarked)
                    {
                        AlertMessages.ShowAlert("Delegate has been bookmarked.");
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            try
            {
                // The meeting request page opens only when the loaded delegate's IsSended is true;
                // otherwise the tap does nothing.
                if (delegateModel.IsSended)
                {
                    await Navigation.PushAsync(new SendMeetingRequestPage(delegateModel, false));
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}
