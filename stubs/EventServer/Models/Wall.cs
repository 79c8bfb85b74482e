// Stand-in for the event API's social wall and live cast tables (data.json "Wall" and "Cast"); answers use the
// field names of the app's LiveWall models.
using System;
using System.Collections.Generic;

namespace EventServer.Models
{
    public class WallData
    {
        public List<WallPost> Posts { get; set; } = new List<WallPost>();
        public List<WallComment> Comments { get; set; } = new List<WallComment>();
        // Module name (e.g. "MasterLiveWall") -> user ids who may delete any post or comment.
        public Dictionary<string, List<int>> Moderators { get; set; } = new Dictionary<string, List<int>>();
    }

    // A post. Image/Attachment: an asset name or a link; AttachmentLines: text of a seeded document (served as a PDF).
    public class WallPost
    {
        public int WallId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string AttachmentName { get; set; }
        public string Attachment { get; set; }
        public List<string> AttachmentLines { get; set; }
        public int PostedById { get; set; }
        public DateTime PostDate { get; set; }
        public HashSet<int> LikedBy { get; set; } = new HashSet<int>();
    }

    public class WallComment
    {
        public int CommentId { get; set; }
        public int PostId { get; set; }
        public string Comment { get; set; }
        public int CommentedBy { get; set; }
        public DateTime CommentedOn { get; set; }
    }

    // Live cast sessions; the one with IsLive runs now.
    public class CastData
    {
        public List<CastSession> Sessions { get; set; } = new List<CastSession>();
    }

    public class CastSession
    {
        public int CastId { get; set; }
        public string Title { get; set; }
        public string Hall { get; set; }
        public string Speakers { get; set; }
        public string Description { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public bool IsLive { get; set; }
    }

    // Bodies the app sends.
    public class WallSearchInput
    {
        public int PageIndex { get; set; }
        public string Title { get; set; }
    }

    public class WallPostInput
    {
        public int WallId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageLink { get; set; }
        public string ImageBase64 { get; set; }
        public string ImageName { get; set; }
        public string AttachmentLink { get; set; }
        public string AttachmentName { get; set; }
    }

    public class WallIdInput
    {
        public int WallId { get; set; }
    }

    public class WallLikeInput
    {
        public int PostId { get; set; }
        public bool IsLike { get; set; }
    }

    public class WallCommentInput
    {
        public int PostId { get; set; }
        public int CommentId { get; set; }
        public string Comment { get; set; }
    }

    // Answers.
    public class PostAnswer
    {
        public int WallId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageLink { get; set; }
        public string AttachmentLink { get; set; }
        public string AttachmentName { get; set; }
        public int PostedById { get; set; }
        public string PostedBy { get; set; }
        public DateTime PostDate { get; set; }
        public int LikeCount { get; set; }
        public int CommentCount { get; set; }
        public bool IsLiked { get; set; }
    }

    public class CommentAnswer
    {
        public int CommentId { get; set; }
        public int PostId { get; set; }
        public string Comment { get; set; }
        public string CommentedBy { get; set; }
        public string CommentedByName { get; set; }
        public DateTime CommentedOn { get; set; }
    }
}
