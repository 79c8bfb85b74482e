/*
 * Modal popup that the user cannot dismiss by tapping outside it or pressing back; its one button
 * hands control to InternetConnectivity.RetryInternet.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
using Xamarin.Forms.Xaml;
using ConclaveApp.Helpers;

namespace ConclaveApp.Views.PopUpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternet : PopupPage
    {
        public NoInternet()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// Returning false keeps the popup open when the area outside it is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so back neither closes the popup nor
        /// navigates away.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }


        private void Button_Clicked(object sender, EventArgs e)
        {
            InternetConnectivity.RetryInternet();
        }
    }
}
