/*
 * One form serves new and existing posts: a null post keeps the add wording and empty fields,
 * while a given post fills them and switches to edit wording. The preview's visibility records
 * whether the post should have an image, and PickedImage holds only an image chosen on this page.
 * A successful save closes the page; a failed one keeps the form as typed.
 */
using System;
using System.IO;
using ConclaveApp.Helpers;
using ConclaveApp.LiveWall.BusinessLogic;
using ConclaveApp.LiveWall.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.LiveWall
{
    /// <summary>
    /// Writes a new wall post (null) or changes the given one: title, text and an optional image,
    /// stored through Wall/InsertWallData.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPostPage : ContentPage
    {
        readonly PostDataModel Post;
        /// <summary>
        /// Bytes and file name of an image chosen here; null when none was picked or it was
        /// removed.
        /// </summary>
        Tuple<byte[], string> PickedImage;

        public EditPostPage(PostDataModel post)
        {
            InitializeComponent();
            Post = post;
            if (post == null)
                return;
            Title = "Edit post";
            PostButton.Text = "Save";
            TitleEntry.Text = post.Title;
            TextEditor.Text = post.Description;
            ShowImage(post.ImageSourceForBinding);
        }

        void ShowImage(ImageSource source)
        {
            PreviewImage.Source = source;
            // Preview and remove button show together, and the pick button's wording follows
            // whether an image is shown.
            PreviewImage.IsVisible = RemoveImageButton.IsVisible = source != null;
            PickImageButton.Text = source == null ? "Add image" : "Change image";
        }

        async void PickImageClicked(object sender, EventArgs e)
        {
            var picked = await GeneralMethods.OpenGallery();
            // Cancelling the gallery, or getting no bytes, keeps the current image.
            if (picked?.Item1 == null)
                return;
            PickedImage = picked;
            // The factory makes a fresh MemoryStream each time the image loads, so it can be read
            // more than once.
            ShowImage(ImageSource.FromStream(() => new MemoryStream(picked.Item1)));
        }

        void RemoveImageClicked(object sender, EventArgs e)
        {
            PickedImage = null;
            ShowImage(null);
        }

        async void PostClicked(object sender, EventArgs e)
        {
            var title = TitleEntry.Text?.Trim();
            var text = TextEditor.Text?.Trim();
            // Read from the preview so a kept existing image counts as content too.
            var hasImage = PreviewImage.IsVisible;
            // Any one of title, text or image is enough; only all three empty stops the post.
            if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(text) && !hasImage)
            {
                await DisplayAlert(null, "Please enter a title, a text or an image.", "OK");
                return;
            }

            // A kept image keeps its link; a new one goes as base64; none removes it.
            var post = new PostDataModel
            {
                WallId = Post?.WallId ?? 0,
                Title = title,
                Description = text,
                ImageLink = hasImage && PickedImage == null ? Post?.ImageLink : null,
                ImageBase64 = PickedImage == null ? null : Convert.ToBase64String(PickedImage.Item1),
                ImageName = PickedImage?.Item2,
                AttachmentLink = Post?.AttachmentLink,
                AttachmentName = Post?.AttachmentName
            };

            // Disabled during the request so a second tap cannot post twice.
            PostButton.IsEnabled = false;
            // Example: editing a post and leaving its image sends its ImageLink with no base64;
            // picking a new image sends base64 and name with a null link.
            var result = await ApiCalls.PostWallData(post);
            PostButton.IsEnabled = true;
            if (result == null)
            {
                await DisplayAlert(null, "Unable to save the post.", "OK");
                return;
            }
            await Navigation.PopAsync();
        }
    }
}
