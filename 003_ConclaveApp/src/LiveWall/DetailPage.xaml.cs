/*
 * Loads one post with its comments, fills the page from them and offers Edit only to the post's
 * writer and Delete also to moderators. Likes update the shown state and count from the server's
 * reply, while comment changes reload the page through LoadDataAsync. Post stays null when the
 * post cannot be loaded, and liking, the attachment and the post's edit and delete then do
 * nothing. EditedComment carries the comment picked for editing from the tap to the send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ConclaveApp.Helpers;
using ConclaveApp.LiveWall.BusinessLogic;
using ConclaveApp.LiveWall.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ConclaveApp.LiveWall
{
    /// <summary>
    /// A wall post with its likes and comments (Wall/GetCommentDetails). The user likes or unlikes
    /// it, comments, edits and deletes own comments and edits and deletes an own post; the
    /// module's moderators (Wall/UserDetailForAccessModual) may delete any post or comment. A
    /// comment id (from a "wallcomment" notification) scrolls to that comment.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : BaseContentPage
    {
        readonly int PostId;
        /// <summary>
        /// Zero, or an id not among the comments, scrolls nowhere.
        /// </summary>
        readonly int CommentId;
        PostDataModel Post;
        /// <summary>
        /// Fetched once and reused by later reloads; null until the first load returns it.
        /// </summary>
        List<AccessUserDetail> Moderators;
        /// <summary>
        /// Null means sending adds a new comment; set, its id goes with the send so that comment is
        /// updated.
        /// </summary>
        Comments EditedComment;
        ToolbarItem EditItem;
        ToolbarItem DeleteItem;

        public DetailPage(int postId, int commentId)
        {
            InitializeComponent();
            PostId = postId;
            CommentId = commentId;
            // Both items are made once and added or removed by SetToolbarItem, so reloads never
            // add them twice.
            EditItem = new ToolbarItem { Text = "Edit", Order = ToolbarItemOrder.Secondary, Command = new Command(EditPost) };
            DeleteItem = new ToolbarItem { Text = "Delete", Order = ToolbarItemOrder.Secondary, Command = new Command(DeletePost) };
        }

        protected override void OnAppearing()
        {
            // Reloads on every appearance, so an edit of the post shows.
            IsFirstTime = true;
            base.OnAppearing();
        }

        int? UserId => LoginHelper.LogInModel?.UserId;

        /// <summary>
        /// Compares as text, with the user id turned to a string; with nobody logged in nothing is
        /// mine. Example: user 42 matches "42" but not "042".
        /// </summary>
        bool IsMine(string userId) => UserId != null && userId == UserId.ToString();

        /// <summary>
        /// Needs a logged-in user and a loaded moderator list; while Moderators is null this is
        /// false.
        /// </summary>
        bool IsModerator => UserId != null && Moderators?.Any(x => x.UserId == UserId) == true;

        protected override async Task LoadDataAsync()
        {
            // The detail request starts before the moderator request is awaited, so on the first
            // load both run together.
            var detailTask = ApiCalls.GetWallDetails(PostId);
            if (Moderators == null)
                Moderators = await ApiCalls.AccessUserDetail("MasterLiveWall");
            var detail = await detailTask;

            // A failed call or a missing post leaves Post null, disables liking and commenting and
            // takes both toolbar items away.
            if (detail?.Post == null)
            {
                Post = null;
                TitleLabel.Text = "This post is not available.";
                LikeButton.IsEnabled = SendCommentButton.IsEnabled = false;
                ToolbarItems.Remove(EditItem);
                ToolbarItems.Remove(DeleteItem);
                return;
            }

            Post = detail.Post;
            TitleLabel.Text = Post.Title;
            TitleLabel.IsVisible = Post.PostVisible;
            PostImage.Source = Post.ImageSourceForBinding;
            PostImage.IsVisible = Post.ImageSourceForBinding != null;
            TextLabel.Text = Post.Description;
            TextLabel.IsVisible = Post.PostTextVisible;
            PostedOnLabel.Text = Post.PostedOn;
            AttachmentButton.IsVisible = Post.AttachmentVisible;
            LikeButton.IsEnabled = SendCommentButton.IsEnabled = true;
            ShowLikes();

            // A null comment list counts as empty, so the label reads "No comments yet."
            var comments = detail.Comments ?? new List<Comments>();
            CommentList.ItemsSource = comments;
            CommentsLabel.Text = comments.Count == 0 ? "No comments yet." : $"Comments ({comments.Count})";
            // Scrolls only when the notified comment is among those loaded, without animation.
            var comment = comments.FirstOrDefault(x => x.CommentId == CommentId);
            if (comment != null)
                CommentList.ScrollTo(comment, ScrollToPosition.MakeVisible, false);

            // PostedById is an int, so ToString brings it to the text form IsMine compares.
            SetToolbarItem(EditItem, IsMine(Post.PostedById.ToString()));
            SetToolbarItem(DeleteItem, IsMine(Post.PostedById.ToString()) || IsModerator);
        }

        void SetToolbarItem(ToolbarItem item, bool show)
        {
            if (!show)
                ToolbarItems.Remove(item);
            else if (!ToolbarItems.Contains(item))
                ToolbarItems.Add(item);
        }

        void ShowLikes()
        {
            LikeButton.Text = Post.IsLiked ? "Unlike" : "Like";
            // Example: 1 gives "1 like", 0 gives "0 likes", 5 gives "5 likes".
            LikeCountLabel.Text = Post.LikeCount == 1 ? "1 like" : $"{Post.LikeCount} likes";
        }

        void AttachmentClicked(object sender, EventArgs e)
        {
            Post?.AttachmentCommand.Execute(Post);
        }

        async void LikeClicked(object sender, EventArgs e)
        {
            if (Post == null)
                return;
            // Disabled during the call so repeated taps cannot send two toggles; the request asks
            // for the opposite of the current state.
            LikeButton.IsEnabled = false;
            var result = await ApiCalls.LikeClicked(PostId, !Post.IsLiked);
            LikeButton.IsEnabled = true;
            if (result == null)
            {
                await DisplayAlert(null, "Unable to save your like.", "OK");
                return;
            }
            // The reply, not the local toggle, sets the state and count, so what is shown matches
            // the server; the sound plays only for a like, not an unlike.
            Post.IsLiked = result.IsLike;
            Post.LikeCount = result.LikeCount;
            ShowLikes();
            if (result.IsLike)
                GeneralMethods.PlayLikeSound();
        }

        /// <summary>
        /// Adds a comment, or saves the one being edited.
        /// </summary>
        async void SendCommentClicked(object sender, EventArgs e)
        {
            // Trimmed first, so blank or whitespace-only text sends nothing.
            var text = CommentEntry.Text?.Trim();
            if (string.IsNullOrEmpty(text))
                return;
            SendCommentButton.IsEnabled = false;
            var result = await ApiCalls.CommentInsertOrUpdate(PostId, EditedComment?.CommentId ?? 0, text);
            SendCommentButton.IsEnabled = true;
            if (result == null)
            {
                await DisplayAlert(null, "Unable to save the comment.", "OK");
                return;
            }
            // Edit state clears only after a successful save, so a failed update keeps its text
            // and stays in edit mode.
            EditedComment = null;
            CommentEntry.Text = string.Empty;
            SendCommentButton.Text = "Post";
            await LoadDataAsync();
        }

        async void CommentList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets the same comment be tapped again.
            CommentList.SelectedItem = null;
            if (!(e.Item is Comments comment))
                return;

            var actions = new List<string>();
            if (IsMine(comment.CommentedBy))
                actions.Add("Edit");
            if (IsMine(comment.CommentedBy) || IsModerator)
                actions.Add("Delete");
            // A comment the user may neither edit nor delete opens no sheet.
            if (!actions.Any())
                return;

            // Cancel or dismissing matches neither action, so nothing happens.
            var action = await DisplayActionSheet("Comment", "Cancel", null, actions.ToArray());
            if (action == "Edit")
            {
                EditedComment = comment;
                CommentEntry.Text = comment.Comment;
                SendCommentButton.Text = "Update";
            }
            else if (action == "Delete")
            {
                // The delete request carries the comment's text and writer as well as the post and
                // comment ids.
                if (await ApiCalls.DeleteComment(PostId, comment.CommentId, comment.Comment, comment.CommentedBy))
                    await LoadDataAsync();
                else
                    await DisplayAlert(null, "Unable to delete the comment.", "OK");
            }
        }

        async void EditPost()
        {
            // When the edit page closes, OnAppearing reloads this page and shows the change.
            if (Post != null)
                await Navigation.PushAsync(new EditPostPage(Post));
        }

        async void DeletePost()
        {
            // Cancel in the confirmation returns false and stops here.
            if (Post == null || !await DisplayAlert(null, "Delete this post?", "Delete", "Cancel"))
                return;
            if (!await ApiCalls.DeletePost(PostId))
            {
                await DisplayAlert(null, "Unable to delete the post.", "OK");
                return;
            }
            // With a page beneath it goes back; as the only page it reloads instead, which shows
            // the not-available state if the server no longer returns the post.
            if (Navigation.NavigationStack.Count > 1)
                await Navigation.PopAsync();
            else
                await LoadDataAsync();
        }
    }
}
