/*
 * Shows a delegate's attendance profile for a user and scan mode, then lets the operator confirm
 * it by saving attendance. LoadDataAsync first removes the page directly below this one from the
 * navigation stack. BindUserDetails then loads the profile and sets the alert text, the button
 * labels and which grid is visible. It also stores whether IsExit was 0 in AttendanceStatus, which
 * BtnApproved_Clicked later sends to SaveAttendance with UserId and _ScanFor. Both network paths
 * check connectivity first and show Indicator while busy.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.CommonUtilities;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElraLix.DelegateAttendance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceDelegate : ConclaveApp.Helpers.BaseContentPage
    {
        /// <summary>
        /// Set once by the constructor and used for both the profile fetch and the save.
        /// </summary>
        int UserId;
        public bool IsScanned = false;
        bool AttendanceStatus = false;
        /// <summary>
        /// Passed unchanged to both API calls, so the fetch and the save use the same scan mode.
        /// </summary>
        int _ScanFor;
        public AttendanceDelegate(int UserId, int ScanFor)
        {
            InitializeComponent();
            Title = "Delegate details";
            this.UserId = UserId;
            _ScanFor = ScanFor;
        }
        async Task BindUserDetails(int userId)
        {
            try
            {
                if (GeneralMethods.IsNetworkConnected)
                {
                    Indicator.IsVisible = true;
                    var profile = await ApiCalls.GetDelegateAttendanceProfile(userId,_ScanFor);
                    if (profile != null)
                    {
                        // True only for IsExit 0; any other value stores false, including values
                        // the branches below treat like 0.
                        AttendanceStatus = profile.IsExit == 0 ? true : false;
                        if (profile != null && profile.IsExit == 0)
                        {
                            AttandenceStatus.Text = profile.Alert;
                            btnApproved.Text = "Yes";
                            btnReject.Text = "No";
                        }
                        else if (profile != null && profile.IsExit == 1)
                        {
                            AttandenceStatus.Text = profile.Alert;
                            stkButton.IsVisible = false;
                        }
                        else
                        {
                            // Reached for IsExit values other than 0 and 1, for example 2, where
                            // the buttons read Yes/No as for 0 but AttendanceStatus was set false
                            // above.
                            AttandenceStatus.Text = profile.Alert;
                            btnApproved.Text = "Yes";
                            btnReject.Text = "No";
                        }

                        // A blank Name switches to the no-record grid even though the alert text
                        // and buttons were already set.
                        if (!string.IsNullOrWhiteSpace(profile.Name))
                        {
                            MainGrid.BindingContext = profile;
                            MainGrid.IsVisible = true;
                            grdNoRecord.IsVisible = false;
                        }
                        else
                        {
                            MainGrid.IsVisible = false;
                            grdNoRecord.IsVisible = true;
                        }
                    }
                }
                else
                {
                    await DisplayAlert("", CommonData.commonData.NetworkMessage, "Ok");
                }
            }
            catch (Exception ep)
            {
                // Errors are only logged, so the page keeps whatever state it had reached, and
                // finally still hides Indicator.
                AppCenterMethods.TrackError(ep, "BindUserDetails", "/Users/devuser/Downloads/eventapp - mobile/PriroVan/ConclaveApp/ConclaveApp/DelegateAttendance/AttendanceDelegate.xaml.cs", 88);                
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
        async void BtnRescan_Clicked(object sender, EventArgs e)
        {
            // Cleared before leaving so code reading IsScanned sees no completed scan; because
            // LoadDataAsync removed the page beneath, popping returns to the page below that one.
            IsScanned = false;
            await Navigation.PopAsync();
        }
        async void BtnApproved_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (GeneralMethods.IsNetworkConnected)
                {
                    Indicator.IsVisible = true;
                    
                    var result = await ApiCalls.SaveAttendance(UserId,AttendanceStatus,_ScanFor);
                    // A null result ends the handler with no message shown, and finally still
                    // hides Indicator.
                    if (result == null) return;
                    if (result.Status)
                    {
                        AlertMessages.ShowAlert(result.Message);
                        
                        // Leaves only after a successful save; a false Status keeps the page open
                        // so the operator can try again.
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await DisplayAlert("", "Somthing went wrong", "Ok");
                    }
                }
                else
                {
                    await DisplayAlert("", CommonData.commonData.NetworkMessage, "Ok");
                }
            }
            catch (Exception ep)
            {
                AppCenterMethods.TrackError(ep, "BtnApproved_Clicked", "/Users/devuser/Downloads/eventapp - mobile/PriroVan/ConclaveApp/ConclaveApp/DelegateAttendance/AttendanceDelegate.xaml.cs", 129);                
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
        protected override async Task LoadDataAsync()
        {
                // Drops the page just beneath this one so a later pop skips it; this needs at
                // least two pages on the stack, otherwise the index is -1 and throws.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
            // Runs after the removal, so the stack has already changed even if the profile fetch
            // fails.
            await BindUserDetails(UserId);
           
        }
    }
}
