/*
 * Shows a no-internet popup while the device lacks internet access and removes it once access
 * returns. Init subscribes to connectivity changes and applies the current state, and
 * RetryInternet re-checks on demand. IsNoInternetPageShown is the shared flag that keeps this
 * class to one pushed popup and pairs each pop with an earlier push.
 */
using ConclaveApp.Views.PopUpPages;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ConclaveApp.Helpers
{
    public static class InternetConnectivity
    {
        static bool IsNoInternetPageShown = false;
        /// <summary>
        /// True only for full internet access; local or constrained access counts as disconnected.
        /// </summary>
        public static bool IsNetworkConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public static void Init()
        {
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            ManageInternetPage(IsNetworkConnected);
        }


        static void ManageInternetPage(bool IsConnected)
        {
            if (IsConnected)
                PopInternetPage();
            else
                PushInternetPage();
        }
        static void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            ManageInternetPage(e.NetworkAccess == NetworkAccess.Internet);
        }
        
        public static void RetryInternet()
        {
            ManageInternetPage(IsNetworkConnected);
        }


        static void PushInternetPage()
        {
            Device.BeginInvokeOnMainThread(async () =>
             {
                 try
                 {
                     // Checked and set on the main thread, so several offline events arriving
                     // before the push finishes still push only one popup.
                     if (IsNoInternetPageShown)
                         return;
                     IsNoInternetPageShown = true;
                     await Application.Current.MainPage.Navigation.PushPopupAsync(new NoInternet());
                 }
                 catch (Exception e)
                 {

                     AppCenterMethods.TrackError(e);
                 }

             });
        }
        static void PopInternetPage()
        {
            if (IsNoInternetPageShown)
            {
                // Cleared before the queued pop runs, so a later push can go ahead; a failed pop
                // is ignored.
                IsNoInternetPageShown = false;
                Device.BeginInvokeOnMainThread(async () => 
                {
                    try
                    {
                        await Application.Current.MainPage.Navigation.PopPopupAsync();
                    }
                    catch (Exception)
                    {
                      
                    }
                });
                
            }
        }
    }
}
