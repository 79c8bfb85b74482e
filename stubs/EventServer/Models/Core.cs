// Stand-in for the event API's records of the core area (data.json "LoginView", "Sections", "Dashboard", "Styles",
// "AppVersion", "About", "Venue", "Contact", "Photos", "Sponsors", "Notifications", "Profiles"); answer fields
// named as the app's models (LogInView, SectionDetail, DashBordData, CustomStyles, VersionCheckModel, EventDetail,
// VenueDetails, ContactDetails, PhotoGalleryItem, RealModelSponser, Notifications, ProfileDetails).
using System;
using System.Collections.Generic;

namespace EventServer.Models.Core
{
    // The login screen (colours hex, images asset names, corners numbers).
    public class LoginView
    {
        public string PagebgColor { get; set; }
        public string BannerbgColor { get; set; }
        public string BannerUrl { get; set; }
        public string Titile { get; set; }
        public string Description { get; set; }
        public string LoginDetailFrameBorderColor { get; set; }
        public float LoginDetailFrameCorner { get; set; }
        public string UserIdPlaceHeadingUrl { get; set; }
        public string UserIdPlaceholder { get; set; }
        public string UserIdPlaceholderColor { get; set; }
        public string PasswordPlaceHeadingUrl { get; set; }
        public string PasswordPlaceholder { get; set; }
        public string PasswordPlaceholderColor { get; set; }
        public bool IsForgotPassword { get; set; }
        public string ForgotPasswordText { get; set; }
        public string ForgotPasswordTextColor { get; set; }
        public string LogInbtnText { get; set; }
        public string LogInbtnTextColor { get; set; }
        public string LogInbtnbgColor { get; set; }
        public float LogInbtnCorner { get; set; }
        public bool IsSignUpOption { get; set; }
        public string SignUpbtnText { get; set; }
        public string SignUpbtnTextColor { get; set; }
        public string SignUpbtnbgColor { get; set; }
        public float SignUpbtnCorner { get; set; }
        public string SignUpRedirectUrl { get; set; }
    }

    // A section: MenuItemType as the app's enum number, Availablility 1 Home, 2 Drawer, 3 Both; MenuItemImage an asset name.
    public class SectionDetail
    {
        public int MenuItemType { get; set; }
        public string DisplayName { get; set; }
        public string MenuItemImage { get; set; }
        public bool IsLoginRequired { get; set; }
        public int Availablility { get; set; }
        public int NotificationCount { get; set; }
    }

    // data.json "Dashboard": the parts of the home banner not taken from "Event" and "Venue".
    public class Dashboard
    {
        public float BandCorner { get; set; }
        public List<BandDetail> BandDetail { get; set; } = new List<BandDetail>();
        public string EventLogo { get; set; }
        public DashBoardBandDetails dashBoardBandDetails { get; set; } = new DashBoardBandDetails();
    }

    public class BandDetail
    {
        public int Sequence { get; set; }
        public string BandPath { get; set; }
    }

    public class DashBoardBandDetails
    {
        public string VenuebgColor { get; set; }
        public double VenueCorner { get; set; }
        public string FromToDateColor { get; set; }
        public string VenueTextColor { get; set; }
    }

    // Answer of Common/GetDashBordData.
    public class DashboardAnswer : Dashboard
    {
        public string FromToDate { get; set; }
        public string VenueDetails { get; set; }
        public string VenueAddress { get; set; }
    }

    public class CustomStyles
    {
        public string MainColor { get; set; }
        public string TitleColor { get; set; }
        public string ButtonColor { get; set; }
        public string ButtonTextColor { get; set; }
        public string MediumMainColor { get; set; }
        public string LightMainColor { get; set; }
        public string LandingPageTextColor { get; set; }
        public string LandingPageBannerColor { get; set; }
        public string LandingPageBackGroundColor { get; set; }
    }

    // The newest app version of a platform (data.json "AppVersion" keyed by platform name).
    public class AppVersion
    {
        public string Version { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public bool IsMandatory { get; set; }
        public string DownloadLink { get; set; }
    }

    // data.json "About": the About page's own parts; dates and venue come from "Event".
    public class About
    {
        public string PageTitle { get; set; }
        public bool IsBanner { get; set; }
        public string Banner { get; set; }
        public bool IsTitle { get; set; }
        public bool IsDescription { get; set; }
        public string Description { get; set; }
    }

    // Answer of Event/GetEventDetails.
    public class EventDetail
    {
        public string PageTitle { get; set; }
        public bool IsBanner { get; set; }
        public string Banner { get; set; }
        public bool IsTitle { get; set; }
        public string FromToDate { get; set; }
        public string Vanue { get; set; }
        public bool IsDescription { get; set; }
        public string Description { get; set; }
        public string DescForiOS { get; set; }
    }

    public class VenueDetails
    {
        public bool IsVenueImage { get; set; }
        public string VenueImage { get; set; }
        public bool IsVenueMapImage { get; set; }
        public string VenueMapImage { get; set; }
        public string VenueName { get; set; }
        public string VenueAddress { get; set; }
        public string VenueContactNumber { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class ContactDetails
    {
        public string Title { get; set; }
        public string ContactPerson { get; set; }
        public string Designation { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
    }

    // A gallery photo as stored: Image is a file in assets/media/ (served at Event/Media/{name}).
    public class GalleryPhoto
    {
        public int Id { get; set; }
        public string Caption { get; set; }
        public string Image { get; set; }
    }

    public class PhotoGalleryItem
    {
        public string ThumbImg { get; set; }
        public string ImagePath { get; set; }
    }

    // Body of Event/GetPhotoGallery (PageIndex from 1).
    public class PhotoGalleryInput
    {
        public long EventId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    // A sponsor as stored: Logo is a file in assets/media/.
    public class Sponsor
    {
        public string Category { get; set; }
        public string BackGroundColor { get; set; }
        public string TextColor { get; set; }
        public string Logo { get; set; }
        public string NavigationLink { get; set; }
    }

    public class SponsorRow
    {
        public string Category { get; set; }
        public string BackGroundColor { get; set; }
        public string TextColor { get; set; }
        public string ImageSource { get; set; }
        public string NavigationLink { get; set; }
    }

    // A notification as sent (SentAt local time).
    public class SentNotification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Notification { get; set; }
        public DateTime SentAt { get; set; }
    }

    public class NotificationRow
    {
        public string Title { get; set; }
        public string Notification { get; set; }
        public string SendTime { get; set; }
    }

    // Body of Notification/GetNotification: Title is the search text (empty = all).
    public class NotificationInput
    {
        public long EventId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public string Title { get; set; }
    }

    // A contact's profile as stored (ContactId: the user or contact id the chat uses); Picture a file in assets/media/.
    public class ContactProfile
    {
        public int ContactId { get; set; }
        public string Picture { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string PersonalProfile { get; set; }
    }

    public class ProfileDetails
    {
        public string ProfilePicture { get; set; }
        public string Name { get; set; }
        public string Designation { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public string PersonalProfile { get; set; }
        public bool IsDesignation { get; set; }
        public bool IsPersonalProfile { get; set; }
    }

    // Body of Common/InsertDeviceDetails (the app's DeviceInformation; Id is the device id).
    public class DeviceDetails
    {
        public string Id { get; set; }
        public string DeviceName { get; set; }
        public string Model { get; set; }
        public string DeviceType { get; set; }
        public string Manufacture { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public string CurrentAppVersion { get; set; }
        public string PreviousVersion { get; set; }
        public string FirstInstalledVersion { get; set; }
        public string ConnectvitiyType { get; set; }
        public string NetworkAccess { get; set; }
        public string HostName { get; set; }
        public string AppBuild { get; set; }
    }

    // Body of PushNotification/Register.
    public class PushRegistration
    {
        public string DeviceType { get; set; }
        public string FirebaseToken { get; set; }
        public string DeviceId { get; set; }
    }
}
