/*
 * Wraps the app's chat HTTP endpoints, plus a few profile and master-data ones, as static methods.
 * Each method builds a relative route, sometimes with a query string or a request body, and passes
 * it to NewClient's GET or POST helper along with the expected result type. No state is shared and
 * no call order is required. Most methods hand the helper's task back to the caller, while three
 * start the request and return nothing.
 */
using ConclaveApp.Chat.Models;
using ConclaveApp.Helpers;
using ConclaveApp.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static ConclaveApp.Chat.Models.SelectContactFavCon;

namespace ConclaveApp.Chat
{
    internal static class ApiCalls
    {

        /// <summary>
        /// The user id goes into the query string, and the response is read as a bool.
        /// </summary>
        public static Task<bool> GetBlockStatus(string UserId)
        {
            return NewClient.GetDataAsync<bool>($"Chat/UserBlockStatus?UserId={UserId}");
        }



        public static Task<(ChatDetails chatDetails, bool IsAllowed)> GetMessages(GetChatModel model)
        {

            // Runs on a thread-pool thread so the blocking .Result on the POST does not block the
            // caller's thread. The returned task completes once that POST has finished.
            return Task.Run(() =>
            {
                // Item1 is the ChatDetails result and Item2 the string obtained for the
                // "IsAllowed" name passed as the last argument.
                var response = NewClient.PostDataWithHeaderAsync<GetChatModel, ChatDetails>(model, "Chat/GetChatDetailData", "IsAllowed").Result;
                var chatDetails = response.Item1;
                // The TryParse result is ignored, so a null or non-boolean string leaves isAllowed
                // false. For example, "True" gives true but "yes" gives false.
                bool.TryParse(response.Item2, out var isAllowed);

                return (chatDetails, isAllowed);
            });
        }

        public static Task<ChatDetail> SendMessage(SendMessageModel messageModel)
        {
            return NewClient.PostDataAsync<SendMessageModel, ChatDetail>(messageModel, "Chat/InsertUpdateChatDetails");
        }

        public static Task<List<ConversationMasterModel>> GetConversationMasterModels(int PageIndex)
        {
            // PageIndex goes in the request body here, whereas GetContactShortListData puts it in
            // the query string.
            return NewClient.PostDataAsync<dynamic, List<ConversationMasterModel>>(new { PageIndex = PageIndex }, "Chat/GetChatData");
        }

        public static Task<List<ContactDetailModel>> GetContactData(ContactSearch contactSearch)
        {
            return NewClient.PostDataAsync<ContactSearch,List<ContactDetailModel>>(contactSearch, "Chat/SearchContact");
        }
        public static Task<List<ContactDetailModel>> GetContactShortListData(int PageIndex)
        {
            // For example, PageIndex 2 produces "Chat/GetFavouriteForChat?PageIndex=2".
            return NewClient.GetDataAsync<List<ContactDetailModel>>(string.Format("Chat/GetFavouriteForChat?PageIndex={0}",PageIndex));
        }

        public static void ResetCounter(string ContactId)
        {
           // The request's task is discarded, so the caller continues at once and sees neither a
           // result nor a failure.
           NewClient.GetDataAsync<object>("Chat/ResetCounter?ContactIdTo=" + ContactId);
        }

        public static Task<bool> ActiveForChat(int IsActive)
        {
            // The same value is sent twice, once as the request body and once as the AvailabeChat
            // query parameter.
            return NewClient.PostDataAsync<int, bool>(IsActive, "Chat/UpdateAvailableForChat?AvailabeChat=" + IsActive);
        }

        public static Task<bool> AutoDownloadMedia(int DownloadChatMedia)
        {
            // The setting travels in the query string and the body is an empty string. For
            // example, 1 gives "...?DownloadChatMedia=1".
            return NewClient.PostDataAsync<dynamic, bool>("", string.Format("Chat/UpdateDownloadChatMediaSetting?DownloadChatMedia={0}", DownloadChatMedia));
        }

        public static Task<ChatAvailability[]> GetAvailableForChat()
        {
            return NewClient.PostDataAsync<dynamic, ChatAvailability[]>("", "Chat/GetAvailableForChat");
        }

        public static Task<ProfileInfo> GetProfileDetails(string ContactId)
        {
            // Uses the Committees route instead of Chat, with the contact id appended as the final
            // path segment.
            return NewClient.GetDataAsync<ProfileInfo>("Committees/Members/" + ContactId);
        }

        public static Task<int> GetUnReadCount()
        {
            return NewClient.GetDataAsync<int>("Chat/Chat_UnreadMsgCount");
        }

        public static Task<Wallpaper[]> UploadBackgroundImage(SetWallpaperMessageCentre wallpaper)
        {
            return NewClient.PostDataAsync<SetWallpaperMessageCentre, Wallpaper[]>(wallpaper, "Chat/UpdateWallpaperForChat");
        }

        public static Task<SectorList> GetSectorList()
        {
            return NewClient.GetDataAsync<SectorList>("Master/Sector");
        }


        public static Task<Organisation> GetOrganisationsList()
        {
            // Every filter field of the body is sent as an empty string.
            return NewClient.PostDataAsync<dynamic, Organisation>(new { UserBy = "", SearchText="", SectorId = "", Nationality =""},  "SignUp/Organisations") ;
        }

        public static Task PinOrUnpinChat(ChatPinSend chatPin)
        {
           // Returning plain Task drops the bool result, so callers can await completion but
           // cannot read the result.
           return NewClient.PostDataAsync<ChatPinSend, Boolean>(chatPin, "Chat/UpdateChatPinnned");
        }

        public static void MuteOrUnmuteChat(ChatMuteSend chatMute)
        {
            // As with ResetCounter, the task is not returned, so completion and errors are not
            // observable here.
            NewClient.PostDataAsync<ChatMuteSend, Boolean>(chatMute, "Chat/InsertUpdateMuteChatContact");
        }

        public static Task BlockOrUnBlockChat(ChatBlockSend chatBlockSend)
        {
            return NewClient.PostDataAsync<ChatBlockSend, Boolean>(chatBlockSend, "Chat/BlockUser");
        }

        public static Task FavoriteForMember(FavouriteMember obj)
        {
           return NewClient.PostDataAsync<FavouriteMember, Boolean>(obj, "Chat/FavouriteForChat");
        }

        public static Task<GroupInfoModel> CreateGroup(CreateGroupChatModel createGroupChatModel)
        {
            return NewClient.PostDataAsync<CreateGroupChatModel, GroupInfoModel>(createGroupChatModel, "Chat/CreateGroupChat");
        }

        public static Task<GroupInfoModel> GetGroupDetail(string GroupId)
        {
            // The group id travels in an anonymous request body rather than in the query string.
            return NewClient.PostDataAsync<dynamic, GroupInfoModel>(new { GroupId = GroupId }, "Chat/GetGroupDeatil");
        }

        public static Task<bool> ExitGroup( string GroupId)
        {
            return NewClient.PostDataAsync<dynamic, bool>(new { GroupId = GroupId }, "Chat/LeftGroupMembership");
        }

        public static Task<bool> UpdateGroupName(string GroupName, string GroupId)
        {
            return NewClient.PostDataAsync<dynamic, bool>(new { GroupId = GroupId, GroupName = GroupName }, "Chat/UpdateGroupName");
        }

        public static Task<string> UpdateGroupImage(UpdateGroupImageIP obj)
        {
            return NewClient.PostDataAsync<UpdateGroupImageIP, string>(obj, "Chat/UpdateGroupImage");
        }

        public static Task<MuteForDetailList> MuteForDetail()
        {
            return NewClient.GetDataAsync<MuteForDetailList>("Chat/GetMuteForNotification");
        }

        public static void DeleteChatMedia(IEnumerable<int> MSGId)
        {
            // The message ids are wrapped in an anonymous body, and the task is discarded, so the
            // call returns before the request completes.
            NewClient.PostDataAsync<dynamic, dynamic>(new { MSGId = MSGId}, "Chat/DeleteChatMedia");
        }

        public static Task<MasterData> GetSector()
        {
            // This route has no controller prefix, unlike the other routes in this class.
            return NewClient.GetDataAsync<MasterData>("GetCategoryList");
        }
    }
}
