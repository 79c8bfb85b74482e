/*
 * Login page that loads event-specific view data into MainGrid, checks the email and password
 * fields, and signs the user in through ApiCalls. It also runs a forgot-password popup and a
 * sign-up popup. After a successful login with completed registration, it saves the credentials,
 * stores the user details and then runs the callback passed to the constructor. Each async handler
 * shows Indicator while it works and hides it in a finally block, so an exception reported through
 * TrackError never leaves the indicator stuck on screen.
 */
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ConclaveApp.BusinessLogic;
using static ConclaveApp.Helpers.LoginHelper;
using ConclaveApp.CommonUtilities;
using System.Linq;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using ConclaveApp.TCFModal;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogIn : ConclaveApp.Helpers.BaseContentPage
    {
        /// <summary>
        /// Run after a successful login; it may be null, which is why it is invoked with ?.Invoke.
        /// </summary>
        readonly Action _afterLogin;

        /// <summary>
        /// Filled by LoadDataAsync; it stays null if that load fails or returns no data.
        /// </summary>
        private string SignUpUrl;

        public LogIn(Action AfterLogin)
        {
            InitializeComponent();
            _afterLogin = AfterLogin;
          


        }

        /// <summary>
        /// Only shows the sign-up popup; SignUpPopUpOk_Clicked hides it again.
        /// </summary>
        private async void SignUp_Tapped(System.Object sender, System.EventArgs e)
        {
            
            SignUpPopUp.IsVisible = true;
        }

        /// <summary>
        /// Collects a message for each blank field so one alert lists them all, e.g. both blank
        /// gives two lines. Returns true only when neither field is null or whitespace.
        /// </summary>
        public Boolean ValidateData()
        {
            bool validate = false;
            string errorMessages = string.Empty;

            if (string.IsNullOrWhiteSpace(emailentry.Text))
            {
                errorMessages += "Please enter email.\n";

            }
            if (string.IsNullOrWhiteSpace(passwordentry.Text))
            {
                errorMessages += "Please enter password.\n";

            }
            if (errorMessages.Length > 0)
            {
                DisplayAlert("", errorMessages, "Ok");
            }
            else
            {
                validate = true;
            }
            return validate;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
           
            try
            {
                if (ValidateData())
                {
                    Indicator.IsVisible = true;
                    // A null result means the credentials were rejected, which is handled in the
                    // else branch below.
                    UserDetails userDetails = await ApiCalls.LogIn(emailentry.Text, passwordentry.Text);

                    if (userDetails != null)
                    {
                        if(userDetails.IsRegComplete)
                        {
                            try
                            {
                                // Both values are saved at the same time; if saving fails, the
                                // error is only tracked and the login still goes ahead.
                                await Task.WhenAll(
                                    LoginHelper.SaveValue(LoginHelper.UserValues.Email, emailentry.Text),
                                    LoginHelper.SaveValue(LoginHelper.UserValues.Password, passwordentry.Text)
                                    );
                            }
                            catch (Exception error)
                            {
                                error.TrackError();
                            }
                            LoginHelper.SetUserDetails(userDetails, emailentry.Text);

                            _afterLogin?.Invoke();

                            // Keeps the indicator visible for one second after the callback before
                            // the finally block hides it.
                            await Task.Delay(1000);

                        }
                        else
                        {
                            await DisplayAlert("", "Please complete your registration.", "ok");
                        }
                    }
                    else
                    {
                        await DisplayAlert("", "Invalid email or password.", "ok");
                        // Only the password is cleared, so the user can retry with the same email.
                        passwordentry.Text = string.Empty;
                    }
                }
            }
            catch(Exception error)
            {
                error.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        /// <summary>
        /// Closes the reset popup and clears its field so it opens empty next time.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            PopUp.IsVisible = false;
            ResetEmail.Text = "";
        }

        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {

            try
            {
                Indicator.IsVisible = true;

                // A blank email does nothing beyond briefly showing the indicator.
                if (!string.IsNullOrWhiteSpace(ResetEmail.Text))
                {
                    var isMatch = Regex.Match(ResetEmail.Text, @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$").Success;

                    if (isMatch)
                    {
                        var data = await ApiCalls.ConfirmEmail(ResetEmail.Text);

                        if (data != null && data.Count() > 0)
                        {
                            // Only the first matching record's RegId is used; if this returns
                            // false, the popup stays open and no alert is shown.
                            if (ApiCalls.ForgetPassword(data[0].RegId))
                            {
                                PopUp.IsVisible = false;
                                await DisplayAlert("", "Your password has been sent on your registered email id.", "ok");
                                ResetEmail.Text = "";
                            }
                        }
                        else
                        {
                            await DisplayAlert("", "Invalid Email.", "ok");
                            ResetEmail.Text = "";
                        }
                    }
                    else
                    {
                        await DisplayAlert("", "Invalid Email.", "ok");
                        ResetEmail.Text = "";
                    }
                }
            }
            catch (Exception error)
            {
                error.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        private void TapGestureRecognizer_Tapped_4(object sender, EventArgs e)
        {
            PopUp.IsVisible = true;
        }

        /// <summary>
        /// Returning true cancels the back navigation, so the back button only closes the reset
        /// popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            PopUp.IsVisible = false;
            return true;
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;

                var logindata = await ApiCalls.GetLogInView(CommonData.EventId);
                if (logindata != null)
                {
                    MainGrid.BindingContext = logindata;
                    // If SignUpRedirectUrl is null, ToString throws and the catch below tracks it;
                    // the grid keeps the binding already set.
                    SignUpUrl = logindata.SignUpRedirectUrl.ToString();
                }
            }
            catch (Exception error)
            {
                error.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        private void SignUpPopUpOk_Clicked(System.Object sender, System.EventArgs e)
        {
            SignUpPopUp.IsVisible = false;
        }
    }
}
