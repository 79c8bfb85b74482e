// Stand-in for the event API's Common controller: asset pack check and download.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Common
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Common");

            // Density is taken as text: the app formats it with its own culture. Every density gets the same pack.
            group.MapGet("GetImages", (HttpRequest request, DataStore store, string Density) => Results.Json(new
            {
                LastUpdatedDateTime = store.AssetsUpdatedUtc(),
                FileCount = store.AssetFiles().Length,
                Link = BaseAddress(request) + "Common/Assets.zip",
            }));

            group.MapGet("Assets.zip", (DataStore store) => Results.File(store.AssetsZip, "application/zip", "Assets.zip"));
        }

        // The address the request came in on, with trailing slash.
        public static string BaseAddress(HttpRequest request)
        {
            return request.Scheme + "://" + request.Host + request.PathBase + "/";
        }
    }
}
