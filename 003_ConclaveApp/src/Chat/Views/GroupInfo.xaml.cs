/*
 * Shows a group taken from the caller or, when its member list is missing, fetched through
 * GetGroupDetail when the page appears. ShowInfo fills the image, name, media and member views
 * from Info. Name and image edits write into that same Info object and hand it to OnGroupChanged.
 * The mute switch reports straight to the server and to OnMuteChanged. Exiting asks for
 * confirmation and then leaves every page above the root.
 */
using System;
using System.Collections.Generic;
using ConclaveApp.Chat.Models;
using ConclaveApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
    /// <summary>
    /// A group's details: image, name, media and members. Renames (EditGroupName), changes the
    /// image, mutes or unmutes the group and leaves it. The caller learns of a new name or image
    /// through OnGroupChanged and of the mute state through OnMuteChanged.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupInfo : ContentPage
    {
        /// <summary>
        /// Shared by ShowInfo and the edit handlers; replaced as a whole by a fetched reply.
        /// </summary>
        GroupInfoModel Info;
        readonly string GroupId;
        readonly Action<bool> OnMuteChanged;
        readonly Action<GroupInfoModel> OnGroupChanged;
        /// <summary>
        /// True only while the constructor sets the initial mute state, so MuteSwitch_Toggled does
        /// not send that value to the server.
        /// </summary>
        bool Loading;

        /// <summary>
        /// Info may be null, or lack its members; the details are then fetched.
        /// </summary>
        public GroupInfo(GroupInfoModel info, string groupId, Action<bool> onMuteChanged, Action<GroupInfoModel> onGroupChanged, bool IsMute)
        {
            InitializeComponent();
            Info = info;
            GroupId = groupId;
            OnMuteChanged = onMuteChanged;
            OnGroupChanged = onGroupChanged;

            Loading = true;
            MuteSwitch.IsToggled = IsMute;
            Loading = false;

            // With a member list already present, the page fills at once and OnAppearing skips the
            // fetch.
            if (Info?.MemberDetailLists != null)
                ShowInfo();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The fetch repeats on every appearance until a reply with a member list has been
            // stored in Info.
            if (Info?.MemberDetailLists != null)
                return;

            var result = await ApiCalls.GetGroupDetail(GroupId);
            if (result == null)
            {
                // On failure Info keeps its earlier value; if that was null, the name and image
                // edits stay disabled.
                await DisplayAlert(null, "Unable to load the group details.", "OK");
                return;
            }
            Info = result;
            ShowInfo();
        }

        void ShowInfo()
        {
            // A null or empty profile address shows the bundled Group9.png instead.
            GroupImage.Source = string.IsNullOrEmpty(Info.GroupProfile) ? "Group9.png" : Info.GroupProfile;
            GroupNameLabel.Text = Info.GroupName;
            // A missing media list counts as empty; for example, three items give "Media (3)" and
            // none gives "No media".
            var medias = Info.groupMedias ?? new List<GroupMedia>();
            BindableLayout.SetItemsSource(MediaStack, medias);
            MediaLabel.Text = medias.Count == 0 ? "No media" : $"Media ({medias.Count})";
            MembersList.ItemsSource = Info.MemberDetailLists;
            // A null member list shows "0 participants".
            MembersLabel.Text = $"{Info.MemberDetailLists?.Count ?? 0} participants";
        }

        async void EditNameClicked(object sender, EventArgs e)
        {
            // The edits need loaded details; before they arrive a tap does nothing.
            if (Info == null)
                return;
            await Navigation.PushAsync(new EditGroupName(GroupId, Info.GroupName, (name) =>
            {
                // The callback changes the shared Info, so OnGroupChanged receives the same object
                // carrying the new name.
                Info.GroupName = name;
                GroupNameLabel.Text = name;
                OnGroupChanged?.Invoke(Info);
            }));
        }

        async void ChangeImageClicked(object sender, EventArgs e)
        {
            if (Info == null)
                return;
            var picked = await GeneralMethods.OpenGallery();
            if (picked?.Item1 == null)
                return;

            var link = await ApiCalls.UpdateGroupImage(new UpdateGroupImageIP
            {
                GroupId = GroupId,
                GroupProfile = Convert.ToBase64String(picked.Item1),
                GroupProfileImageName = picked.Item2
            });
            // A null or empty link counts as failure, and Info keeps the old image.
            if (string.IsNullOrEmpty(link))
            {
                await DisplayAlert(null, "Unable to change the group image.", "OK");
                return;
            }
            Info.GroupProfile = link;
            GroupImage.Source = link;
            OnGroupChanged?.Invoke(Info);
        }

        /// <summary>
        /// Mutes the group for good or unmutes it at once.
        /// </summary>
        void MuteSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (Loading)
                return;
            // This call is not awaited, so OnMuteChanged runs as soon as the request has been
            // started.
            ApiCalls.MuteOrUnmuteChat(new ChatMuteSend
            {
                MuteTo = new List<string> { GroupId },
                IsMuted = e.Value,
                MuteFor = e.Value ? DateTime.MaxValue : DateTime.Now
            });
            OnMuteChanged?.Invoke(e.Value);
        }

        async void MediaTapped(object sender, EventArgs e)
        {
            // Only items whose BindingContext is a GroupMedia open the viewer.
            if (!((sender as BindableObject)?.BindingContext is GroupMedia media))
                return;
            // Opened as an existing received image, with no send action and no caption entry.
            await Navigation.PushAsync(new MediaDetailPage(new ChatDetail
            {
                MessageType = ChatDetail.MsgType.Receive,
                MessageID = int.TryParse(media.MessageId, out var id) ? id : 0,
                MediaSourceLink = media.ImageApiPath
            }, null, false));
        }

        async void ExitGroupClicked(object sender, EventArgs e)
        {
            // Before the details have loaded, the prompt uses a generic name.
            var name = Info?.GroupName ?? "this group";
            if (!await DisplayAlert(null, $"Exit {name}?", "Exit", "Cancel"))
                return;
            if (!await ApiCalls.ExitGroup(GroupId))
            {
                await DisplayAlert(null, "Unable to exit the group.", "OK");
                return;
            }
            // Removes every page above the root, this one included.
            await Navigation.PopToRootAsync();
        }
    }
}
