/*
 * Shows version-check data in a popup where the user can open the model's download link or dismiss
 * the popup with the later gesture; background taps and the back button are both kept from closing
 * it.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using ConclaveApp.Models;
using ConclaveApp.Helpers;

namespace ConclaveApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewVersionAvailable : PopupPage
    {
        internal NewVersionAvailable(VersionCheckModel versionCheckModel)
        {
            this.InitializeComponent();

            // One model serves both the XAML bindings and DownloadEvent.
            this.BindingContext = VersionCheckModel = versionCheckModel;
            this.CloseWhenBackgroundIsClicked = false;
        }

        internal VersionCheckModel VersionCheckModel { get; }

        private void DownloadEvent(object sender, EventArgs e)
        {
            GeneralMethods.OpenLink(VersionCheckModel.DownloadLink);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }

        private async void UpdateLaterGesture(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
