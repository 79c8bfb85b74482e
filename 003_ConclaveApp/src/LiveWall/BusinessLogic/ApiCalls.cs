/*
 * Thin static wrappers that each send one request to a relative Wall endpoint through NewClient
 * and hand back its task for the caller to await. Most pack their arguments into an anonymous
 * object and send it with PostDataAsync, typed to the expected reply model. The cast lookups use
 * GetDataAsync instead. The class holds no state, so calls may be made in any order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ConclaveApp.Helpers;
using ConclaveApp.LiveWall.Model;

namespace ConclaveApp.LiveWall.BusinessLogic
{
    internal static class ApiCalls
    {
        private const string GetWallUrl = "Wall/WallData";
        private const string PostWallUrl = "Wall/InsertWallData";

        public static Task<List<PostDataModel>> GetWallData(WallSearch wall = null)
        {
            return Task.Run(() =>
            {
                // Task.Run moves the blocking wait on Result onto a pool thread, so the calling
                // thread is not held. A failure in the request surfaces as an AggregateException
                // from the returned task. A null wall is passed on to NewClient as is.
                return NewClient.PostDataAsync<WallSearch, List<PostDataModel>>(wall, GetWallUrl).Result;
            });
        }

        public static Task<List<PostDataModel>> PostWallData(PostDataModel post)
        {
            return NewClient.PostDataAsync<PostDataModel, List<PostDataModel>>(post, PostWallUrl);
        }

        public static Task<DetailsPageModel> GetWallDetails(int WallId)
        {
            // The anonymous property takes its name from the parameter, so renaming WallId changes
            // the field name handed to NewClient; the same holds for every anonymous payload
            // below.
            var wallId = new { WallId };
            return NewClient.PostDataAsync<object, DetailsPageModel>(wallId, "Wall/GetCommentDetails");
        }

        public static Task<LikeComment> LikeClicked(int PostId, bool IsLike)
        {
            var wallId = new { PostId, IsLike };
            return NewClient.PostDataAsync<object, LikeComment>(wallId, "Wall/InsertLikeData");
        }

        public static Task<Comments> CommentInsertOrUpdate(int PostId, int CommentId, string Comment)
        {
            var wallId = new { PostId, CommentId, Comment };
            return NewClient.PostDataAsync<object, Comments>(wallId, "Wall/InsertCommemtData");
        }

        public static Task<bool> DeleteComment(int PostId, int CommentId, string Comment, string CommentedBy)
        {
            var wallId = new { PostId, CommentId, Comment, CommentedBy };
            return NewClient.PostDataAsync<object, bool>(wallId, "Wall/DeleteComment");
        }

        public static Task<GetPostLst> GetPostList(int PageIndex, string title)
        {
            var wallId = new { PageIndex, title };
            return NewClient.PostDataAsync<object, GetPostLst>(wallId, "Wall/GetPostList");
        }

        public static Task<bool> DeletePost(int wallid)
        {
            var walldata = new { wallid };
            return NewClient.PostDataAsync<object, bool>(walldata, "Wall/DeleteWallPost");
        }

        public static Task<List<AccessUserDetail>> AccessUserDetail(string str)
        {
            // The query string is fixed, while str travels as the request body rather than in the
            // query.
            return NewClient.PostDataAsync<string, List<AccessUserDetail>>(str, "Wall/UserDetailForAccessModual?str=MasterLiveWall");
        }

        public static Task<string> GetCastSession()
        {
            return NewClient.GetDataAsync<string>("Wall/GetCastSession");
        }

        /// <summary>
        /// Id of the cast running now; 0 when none runs.
        /// </summary>
        public static Task<int> GetCurrentCastId()
        {
            return NewClient.GetDataAsync<int>("Wall/GetCurrentCast");
        }

        /// <summary>
        /// Address of the web page that shows the cast; null when the cast is unknown.
        /// </summary>
        public static Task<string> GetCastLink(int CastId)
        {
            // CastId is an int, so its decimal text needs no URL escaping.
            return NewClient.GetDataAsync<string>("Wall/GetCastLink?CastId=" + CastId);
        }
    }
}
