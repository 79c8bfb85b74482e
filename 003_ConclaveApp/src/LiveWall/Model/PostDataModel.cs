using System;
using System.Collections.Generic;
using System.Windows.Input;
using ConclaveApp.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ConclaveApp.LiveWall.Model
{
    /// <summary>
    /// A post of the social wall: an item of Wall/WallData and the body of Wall/InsertWallData
    /// (WallId 0 adds a post, another id updates that post).
    /// </summary>
    public class PostDataModel
    {
        public enum PostType
        {
            Image,
            ImageAndText,
            Text
        }

        private static readonly ICommand OpenAttachmentCommand = new Command((post) =>
        {
            if (post is PostDataModel p && !string.IsNullOrEmpty(p.AttachmentLink))
                GeneralMethods.OpenLink(p.AttachmentLink);
        });

        public int WallId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Address of the post's image, given by the server.
        /// </summary>
        public string ImageLink { get; set; }
        /// <summary>
        /// A new image to store (base64) with its file name; sent only when adding or changing one.
        /// </summary>
        public string ImageBase64 { get; set; }
        public string ImageName { get; set; }
        public string AttachmentLink { get; set; }
        public string AttachmentName { get; set; }
        public int PostedById { get; set; }
        public string PostedBy { get; set; }
        public DateTime PostDate { get; set; }
        public int LikeCount { get; set; }
        public int CommentCount { get; set; }
        public bool IsLiked { get; set; }

        [JsonIgnore]
        public PostType Post_Type
        {
            get
            {
                if (string.IsNullOrEmpty(ImageLink))
                    return PostType.Text;
                return PostTextVisible ? PostType.ImageAndText : PostType.Image;
            }
        }

        [JsonIgnore]
        public string PostTitle => Title;
        [JsonIgnore]
        public bool PostVisible => !string.IsNullOrWhiteSpace(Title);
        [JsonIgnore]
        public string PostText => Description;
        [JsonIgnore]
        public bool PostTextVisible => !string.IsNullOrWhiteSpace(Description);
        [JsonIgnore]
        public ImageSource ImageSourceForBinding => string.IsNullOrEmpty(ImageLink) ? null : (ImageSource)ImageLink;
        [JsonIgnore]
        public string PostedOn => $"{PostedBy}, {PostDate:dd MMM yyyy HH:mm}";
        [JsonIgnore]
        public bool AttachmentVisible => !string.IsNullOrEmpty(AttachmentLink);
        /// <summary>
        /// Opens the post's attachment; its parameter is the post.
        /// </summary>
        [JsonIgnore]
        public ICommand AttachmentCommand => OpenAttachmentCommand;
    }

    /// <summary>
    /// Body of Wall/WallData: the page of the feed (1 = newest), optionally only posts whose title
    /// holds Title.
    /// </summary>
    public class WallSearch
    {
        public int PageIndex { get; set; }
        public string Title { get; set; }
    }

    /// <summary>
    /// Reply of Wall/GetCommentDetails: the post with its comments, oldest first.
    /// </summary>
    public class DetailsPageModel
    {
        public PostDataModel Post { get; set; }
        public List<Comments> Comments { get; set; }
    }

    /// <summary>
    /// A comment of a post; CommentedBy is the user id of its writer.
    /// </summary>
    public class Comments
    {
        public int CommentId { get; set; }
        public int PostId { get; set; }
        public string Comment { get; set; }
        public string CommentedBy { get; set; }
        public string CommentedByName { get; set; }
        public DateTime CommentedOn { get; set; }
        [JsonIgnore]
        public string CommentedOnText => $"{CommentedByName}, {CommentedOn:dd MMM yyyy HH:mm}";
    }

    /// <summary>
    /// Reply of Wall/InsertLikeData: the post's like state for the user and its like count.
    /// </summary>
    public class LikeComment
    {
        public int PostId { get; set; }
        public bool IsLike { get; set; }
        public int LikeCount { get; set; }
    }

    /// <summary>
    /// Reply of Wall/GetPostList: one page of post titles.
    /// </summary>
    public class GetPostLst
    {
        public List<PostListModel> PostList { get; set; }
        public int TotalRecords { get; set; }
    }

    public class PostListModel
    {
        [JsonIgnore]
        public int Index { get; set; }
        public int WallId { get; set; }
        public string Title { get; set; }
        public string PostedBy { get; set; }
        public DateTime PostDate { get; set; }
    }

    /// <summary>
    /// An item of Wall/UserDetailForAccessModual: a user who moderates the module (may delete any
    /// post or comment).
    /// </summary>
    public class AccessUserDetail
    {
        public int UserId { get; set; }
        public string Name { get; set; }
    }
}
