/*
 * Holds the chosen members and an optional picked image. Create sends the trimmed name, the member
 * ids and the image as base64. On a non-null reply it pushes that conversation, calls OnCreated
 * and removes this page from the stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConclaveApp.Chat.Models;
using ConclaveApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.Chat.Views
{
    /// <summary>
    /// Names a new group of the chosen participants, with an optional image, creates it and opens
    /// its conversation in place of the pages that led here.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewGroupPage : ContentPage
    {
        readonly List<ContactDetailModel> Members;
        readonly Action OnCreated;
        /// <summary>
        /// Null until an image is picked: Item1 holds the bytes and Item2 the file name.
        /// </summary>
        Tuple<byte[], string> PickedImage;

        public NewGroupPage(List<ContactDetailModel> members, Action onCreated)
        {
            InitializeComponent();
            // A null list becomes empty, so the label reads "Participants: 0".
            Members = members ?? new List<ContactDetailModel>();
            OnCreated = onCreated;
            MembersList.ItemsSource = Members;
            ParticipantsLabel.Text = $"Participants: {Members.Count}";
        }

        async void GroupImageTapped(object sender, EventArgs e)
        {
            var picked = await GeneralMethods.OpenGallery();
            if (picked?.Item1 == null)
                return;
            PickedImage = picked;
            // The factory makes a new MemoryStream over the same bytes each time the image asks
            // for one.
            GroupImage.Source = ImageSource.FromStream(() => new MemoryStream(picked.Item1));
        }

        async void CreateClicked(object sender, EventArgs e)
        {
            // A name of only spaces trims to empty and is rejected.
            var name = GroupNameEntry.Text?.Trim();
            if (string.IsNullOrEmpty(name))
            {
                await DisplayAlert(null, "Please enter a group name.", "OK");
                return;
            }

            // Disabled while the request runs, so a second tap cannot send a second create.
            CreateButton.IsEnabled = false;
            var result = await ApiCalls.CreateGroup(new CreateGroupChatModel
            {
                GroupName = name,
                GroupMembers = Members.Select(x => x.ContactId).ToList(),
                GroupProfile = PickedImage == null ? null : Convert.ToBase64String(PickedImage.Item1),
                GroupProfileImageName = PickedImage?.Item2
            });
            CreateButton.IsEnabled = true;

            if (result == null)
            {
                await DisplayAlert(null, "Unable to create the group.", "OK");
                return;
            }

            // The conversation is pushed before this page is removed, so it takes this page's
            // place on the stack.
            await Navigation.PushAsync(new ConversationPage(result));
            // Runs after the push and before this page leaves the stack.
            OnCreated?.Invoke();
            Navigation.RemovePage(this);
        }
    }
}
