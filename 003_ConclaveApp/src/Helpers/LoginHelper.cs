/*
 * Holds the logged-in user for the app and keeps credentials in secure storage. AutoLogInAsync
 * reads the stored email and password, signs in through the API and, on success, records the user
 * through SetUserDetails. SetUserDetails also reports the login status to the server and raises
 * LoginDetailChanged. LogOut reverses this: it clears storage and the user, reports the logout and
 * returns to the landing page.
 */
using ConclaveApp.BusinessLogic;
using ConclaveApp.Models;
using ConclaveApp.Views;
using System;
using System.Threading.Tasks;

namespace ConclaveApp.Helpers
{
    public static class LoginHelper
    {
        public enum UserValues
        {
            Email,
            Password
        }

       
        public static event LoginModelDelegate LoginDetailChanged;
        public delegate void LoginModelDelegate(UserDetails userDetails);

        /// <summary>
        /// Derived from LogInModel, so it changes only through SetUserDetails.
        /// </summary>
        public static bool IsUserLoggedIn => LogInModel != null;

        public static Task<string> GetValue(UserValues userValues)
        {
            return SecureSettings.GetValue(userValues.ToString());
        }

        public static Task SaveValue(UserValues key, string value)
        {
            return SecureSettings.SaveValue(key.ToString(), value);
        }
        public static void RemoveAllData()
        {
             SecureSettings.RemoveAllData();
        }


        public static async Task AutoLogInAsync()
        {
            // Both reads run together; the await sits outside the try, so a failed read is not
            // logged here.
            var result = await Task.WhenAll(GetValue(UserValues.Email), GetValue(UserValues.Password)).ConfigureAwait(false);
            try
            {
                var Email = result[0];
                var Password = result[1];

                // A missing value in either slot means no credentials are saved, so no request is
                // made.
                if (string.IsNullOrEmpty(Email) || string.IsNullOrEmpty(Password))
                    return;


                var UserDetail = await ApiCalls.LogIn(Email,Password).ConfigureAwait(false);
                

                if (UserDetail == null)
                    return;

                SetUserDetails(UserDetail, Email);
            }
            catch (Exception e)
            {

                AppCenterMethods.TrackError(e);
            }
        }

        public static void LogOut()
        {
            // The id is read before the user is cleared; a logged-in user is required.
            int UserId = LogInModel.UserId;
            LoginHelper.RemoveAllData();
            SetUserDetails(null, "");

            ApiCalls.updateLoginStatus(UserId, 0);

            DrawerPage.SetMainPageAsLandingPage(false);
        }

        public static UserDetails LogInModel { get; private set; }

        public static void SetUserDetails(UserDetails userDetails, string Email)
        {
            // Stores the email used to sign in on the user object before it is published.
            if (userDetails != null)
                userDetails.Email = Email;
            if (userDetails != null)
                ApiCalls.updateLoginStatus(userDetails.UserId, 1);
            LogInModel = userDetails;
            // Listeners receive null on logout; NewClient uses this event to swap its Token
            // header.
            LoginDetailChanged?.Invoke(LogInModel);
        }
    }
}
