using System.Collections.Generic;
using Newtonsoft.Json;

namespace ConclaveApp.Chat.Models
{
    /// <summary>
    /// The user's chat settings (Chat/GetAvailableForChat), with the values the update calls send:
    /// AvailabeChat 1/0 (personal messaging on/off), DownloadChatMedia 1/0 (automatic media download).
    /// </summary>
    public class ChatAvailability
    {
        public int AvailabeChat { get; set; }
        public int DownloadChatMedia { get; set; }
    }

    /// <summary>
    /// Request body of Chat/UpdateWallpaperForChat; an empty image restores the default wallpaper.
    /// </summary>
    public class SetWallpaperMessageCentre
    {
        public string ImageName { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// Reply of Chat/UpdateWallpaperForChat: the stored wallpaper's address.
    /// </summary>
    public class Wallpaper
    {
        public string WallpaperUrl { get; set; }
    }

    public class SelectContactFavCon
    {
        /// <summary>
        /// Request body of Chat/FavouriteForChat.
        /// </summary>
        public class FavouriteMember
        {
            public string ContactId { get; set; }
            public bool IsFavourite { get; set; }
        }
    }

    /// <summary>
    /// Request body of Chat/UpdateGroupImage; the reply is the new image's address.
    /// </summary>
    public class UpdateGroupImageIP
    {
        public string GroupId { get; set; }
        public string GroupProfile { get; set; }
        public string GroupProfileImageName { get; set; }
    }

    /// <summary>
    /// A member's profile (Committees/Members/{id}).
    /// </summary>
    public class ProfileInfo
    {
        public string ContactId { get; set; }
        public string ContactName { get; set; }
        public string Designation { get; set; }
        public string OrgName { get; set; }
        public string ProfilePicture { get; set; }
    }

    /// <summary>
    /// Reply of GetCategoryList: the sectors.
    /// </summary>
    public class MasterData
    {
        [JsonProperty("Sectors")]
        public List<Sector> Sectors { get; set; }
    }
}
