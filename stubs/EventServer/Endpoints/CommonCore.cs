// Stand-in for the event API's Common controller, core part (the asset check is in Common.cs): the event's
// sections (home tiles and drawer), the home banner, the colours, the newest app version and the device details.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using EventServer.Models.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class CommonCore
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Common");

            // The sections in data.json order (MenuItemType, Availablility 1 Home / 2 Drawer / 3 Both).
            group.MapGet("GetSectionDetail", (DataStore store, long EventId) =>
            {
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                lock (store.Sync)
                {
                    return Results.Json(store.Area<List<SectionDetail>>("Sections") ?? new List<SectionDetail>());
                }
            });

            // Bands, logo (links to assets/media/) and colours from "Dashboard"; dates from "Event"; venue name and address from "Venue".
            group.MapGet("GetDashBordData", (HttpRequest request, DataStore store, long EventId) =>
            {
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                Dashboard dashboard;
                VenueDetails venue;
                lock (store.Sync)
                {
                    dashboard = store.Area<Dashboard>("Dashboard") ?? new Dashboard();
                    venue = store.Area<VenueDetails>("Venue") ?? new VenueDetails();
                }
                return Results.Json(new DashboardAnswer
                {
                    BandCorner = dashboard.BandCorner,
                    BandDetail = dashboard.BandDetail.OrderBy(b => b.Sequence)
                        .Select(b => new BandDetail { Sequence = b.Sequence, BandPath = Event.MediaLink(request, b.BandPath) }).ToList(),
                    EventLogo = Event.MediaLink(request, dashboard.EventLogo),
                    dashBoardBandDetails = dashboard.dashBoardBandDetails,
                    FromToDate = Event.FromToDate(store.Event),
                    VenueDetails = venue.VenueName,
                    VenueAddress = venue.VenueAddress,
                });
            });

            group.MapGet("GetCustomStyles", (DataStore store, long EventId) =>
            {
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                lock (store.Sync)
                {
                    var styles = store.Area<CustomStyles>("Styles");
                    return styles == null ? Results.NotFound() : Results.Json(styles);
                }
            });

            // data.json "AppVersion" keyed by platform (Android, iOS); read on every call, so a test may change
            // store.Data["AppVersion"]["Android"]["Version"] while the server runs. Unknown platform: 404.
            group.MapGet("GetAppVersion", (DataStore store, string Platform) =>
            {
                lock (store.Sync)
                {
                    var versions = store.Data["AppVersion"] as JsonObject;
                    var entry = versions?.FirstOrDefault(p => string.Equals(p.Key, Platform, StringComparison.OrdinalIgnoreCase)).Value;
                    if (entry == null)
                        return Results.NotFound();
                    return Results.Json(entry.Deserialize<AppVersion>(DataStore.Json));
                }
            });

            // Stores the caller's device (by device Id); true.
            group.MapPost("InsertDeviceDetails", (HttpRequest request, DataStore store, DeviceDetails device) =>
            {
                var user = Marks.Caller(request, store);
                if (user == null)
                    return Results.Unauthorized();
                AccountLog.For(store).SaveDevice(user.UserId, device);
                return Results.Json(true);
            });
        }
    }
}
