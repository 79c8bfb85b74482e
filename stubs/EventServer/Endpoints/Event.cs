// Stand-in for the event API's Event controller: the About page, venue, contact details, the paged photo gallery,
// the sponsors, and the images they link (files in assets/media/, served at Event/Media/{name}; not in the asset zip).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EventServer.Models.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Event
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Event");

            // "About" with the dates and venue of "Event"; Banner as a link.
            group.MapGet("GetEventDetails", (HttpRequest request, DataStore store, long EventId) =>
            {
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                About about;
                lock (store.Sync)
                {
                    about = store.Area<About>("About");
                }
                if (about == null)
                    return Results.NotFound();
                return Results.Json(new EventDetail
                {
                    PageTitle = about.PageTitle,
                    IsBanner = about.IsBanner,
                    Banner = MediaLink(request, about.Banner),
                    IsTitle = about.IsTitle,
                    FromToDate = FromToDate(store.Event),
                    Vanue = store.Event.Venue,
                    IsDescription = about.IsDescription,
                    Description = about.Description,
                    DescForiOS = about.Description,
                });
            });

            group.MapGet("GetVenuDetails", (HttpRequest request, DataStore store, long EventId) =>
            {
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                VenueDetails venue;
                lock (store.Sync)
                {
                    venue = store.Area<VenueDetails>("Venue");
                }
                if (venue == null)
                    return Results.NotFound();
                venue.VenueImage = MediaLink(request, venue.VenueImage);
                venue.VenueMapImage = MediaLink(request, venue.VenueMapImage);
                return Results.Json(venue);
            });

            group.MapGet("GetContactDetails", (DataStore store, long EventId) =>
            {
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                lock (store.Sync)
                {
                    var contact = store.Area<ContactDetails>("Contact");
                    return contact == null ? Results.NotFound() : Results.Json(contact);
                }
            });

            // Photos in data.json order, 1-based pages; past the end: [].
            group.MapPost("GetPhotoGallery", (HttpRequest request, DataStore store, PhotoGalleryInput input) =>
            {
                if (input.EventId != store.Event.EventId)
                    return Results.NotFound();
                List<GalleryPhoto> photos;
                lock (store.Sync)
                {
                    photos = store.Area<List<GalleryPhoto>>("Photos") ?? new List<GalleryPhoto>();
                }
                return Results.Json(Page(photos, input.PageIndex, input.PageSize)
                    .Select(p => new PhotoGalleryItem { ThumbImg = MediaLink(request, p.Image), ImagePath = MediaLink(request, p.Image) })
                    .ToList());
            });

            group.MapGet("GetSponsors", (HttpRequest request, DataStore store, long EventId) =>
            {
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                List<Sponsor> sponsors;
                lock (store.Sync)
                {
                    sponsors = store.Area<List<Sponsor>>("Sponsors") ?? new List<Sponsor>();
                }
                return Results.Json(sponsors.Select(s => new SponsorRow
                {
                    Category = s.Category ?? "",
                    BackGroundColor = s.BackGroundColor,
                    TextColor = s.TextColor,
                    ImageSource = MediaLink(request, s.Logo),
                    NavigationLink = s.NavigationLink,
                }).ToList());
            });

            group.MapGet("Media/{name}", (DataStore store, string name) =>
            {
                var path = Path.Combine(store.AssetsDir, "media", Path.GetFileName(name));
                if (Path.GetFileName(name) != name || !File.Exists(path))
                    return Results.NotFound();
                var type = Path.GetExtension(name).ToLowerInvariant() == ".jpg" ? "image/jpeg" : "image/png";
                return Results.File(File.ReadAllBytes(path), type);
            });
        }

        /// <summary>
        /// Absolute link of a file in assets/media/ on the address the request came in on; null/empty stays as is.
        /// </summary>
        public static string MediaLink(HttpRequest request, string name)
        {
            return string.IsNullOrEmpty(name) ? name : Common.BaseAddress(request) + "Event/Media/" + Uri.EscapeDataString(name);
        }

        /// <summary>
        /// The event's dates as shown: "10-12 March 2025", "28 February - 2 March 2025" or with both years.
        /// </summary>
        public static string FromToDate(Models.EventInfo info)
        {
            var culture = CultureInfo.InvariantCulture;
            DateTime from = info.FromDate.Date, to = info.ToDate.Date;
            if (from == to)
                return from.ToString("d MMMM yyyy", culture);
            if (from.Year != to.Year)
                return from.ToString("d MMMM yyyy", culture) + " - " + to.ToString("d MMMM yyyy", culture);
            if (from.Month != to.Month)
                return from.ToString("d MMMM", culture) + " - " + to.ToString("d MMMM yyyy", culture);
            return from.Day + "-" + to.ToString("d MMMM yyyy", culture);
        }

        /// <summary>
        /// Page pageIndex (from 1) of pageSize items; a size below 1 counts as 10.
        /// </summary>
        public static IEnumerable<T> Page<T>(IEnumerable<T> items, int pageIndex, int pageSize)
        {
            var size = pageSize < 1 ? 10 : pageSize;
            return items.Skip((Math.Max(pageIndex, 1) - 1) * size).Take(size);
        }
    }
}
