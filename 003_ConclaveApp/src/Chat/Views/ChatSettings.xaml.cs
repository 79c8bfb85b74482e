/*
 * Reads the chat settings each time the page appears, mirrors them onto two switches, and sends
 * each change the user makes back to the server. SetSwitch raises the Loading flag around every
 * change the code makes, so the Toggled handlers skip those changes. A failed save flips the
 * switch back the same way and shows an alert. The wallpaper buttons send either a picked gallery
 * image as base64 or an empty body, and keep the returned address in Settings.BackgroundImage.
 * IsAvailableForChat is written only after a successful read or save.
 */
using System;
using System.Linq;
using ConclaveApp.Chat.Models;
using ConclaveApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
    /// <summary>
    /// The user's chat settings: personal messaging on or off, automatic media download, the
    /// conversation wallpaper, and the blocked and favourite contacts.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatSettings : ContentPage
    {
        /// <summary>
        /// Personal messaging as last read or set; null until known. Conversations read it to
        /// show or hide their editor.
        /// </summary>
        public static bool? IsAvailableForChat { get; set; }

        /// <summary>
        /// True only while SetSwitch is changing a switch; both Toggled handlers return at once
        /// while it is set, so changes made by code are not sent to the server as user changes.
        /// </summary>
        bool Loading;

        public ChatSettings()
        {
            InitializeComponent();
            // Shows the last known value at once, so the switch does not start off while the
            // server read is pending; OnAppearing then overwrites it.
            if (IsAvailableForChat != null)
                SetSwitch(AvailableSwitch, IsAvailableForChat == true);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Only the first entry of the reply is used; a null reply or an empty list leaves both
            // switches as they are.
            var settings = (await ApiCalls.GetAvailableForChat())?.FirstOrDefault();
            if (settings == null)
                return;
            // 1 means on; any other value counts as off.
            IsAvailableForChat = settings.AvailabeChat == 1;
            SetSwitch(AvailableSwitch, settings.AvailabeChat == 1);
            SetSwitch(DownloadSwitch, settings.DownloadChatMedia == 1);
        }

        /// <summary>
        /// Sets a switch without sending its value back to the server.
        /// </summary>
        void SetSwitch(Switch toggle, bool value)
        {
            Loading = true;
            toggle.IsToggled = value;
            Loading = false;
        }

        async void AvailableSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (Loading)
                return;
            // Sends 1 for on and 0 for off; the static value changes only after the server accepts
            // the change.
            if (await ApiCalls.ActiveForChat(e.Value ? 1 : 0))
            {
                IsAvailableForChat = e.Value;
                return;
            }
            // Reverting goes through SetSwitch, so this change does not reach the server; for
            // example, a failed switch to on puts the switch back to off with no second call.
            SetSwitch(AvailableSwitch, !e.Value);
            await DisplayAlert(null, "Unable to save the setting.", "OK");
        }

        async void DownloadSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (Loading)
                return;
            // Same save-or-revert rule as the availability switch, with no cached copy to update.
            if (await ApiCalls.AutoDownloadMedia(e.Value ? 1 : 0))
                return;
            SetSwitch(DownloadSwitch, !e.Value);
            await DisplayAlert(null, "Unable to save the setting.", "OK");
        }

        async void WallpaperClicked(object sender, EventArgs e)
        {
            var picked = await GeneralMethods.OpenGallery();
            // A cancelled pick gives null or no bytes, and nothing is sent.
            if (picked?.Item1 == null)
                return;
            await SetWallpaper(new SetWallpaperMessageCentre { ImageName = picked.Item2, Image = Convert.ToBase64String(picked.Item1) });
        }

        async void DefaultWallpaperClicked(object sender, EventArgs e)
        {
            // Both fields are left null to ask for the default wallpaper.
            await SetWallpaper(new SetWallpaperMessageCentre());
        }

        /// <summary>
        /// Stores the wallpaper; the next conversation opened shows it.
        /// </summary>
        async System.Threading.Tasks.Task SetWallpaper(SetWallpaperMessageCentre wallpaper)
        {
            var result = await ApiCalls.UploadBackgroundImage(wallpaper);
            // A null reply counts as failure; the stored wallpaper address is left unchanged.
            if (result == null)
            {
                await DisplayAlert(null, "Unable to change the wallpaper.", "OK");
                return;
            }
            // An empty reply list stores null here.
            Helpers.Settings.BackgroundImage = result.FirstOrDefault()?.WallpaperUrl;
            await DisplayAlert(null, "Wallpaper changed.", "OK");
        }

        async void BlockedContactsClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ContactListPage("Blocked contacts"));
        }

        async void FavouritesClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ContactListPage("Favourites"));
        }
    }
}
