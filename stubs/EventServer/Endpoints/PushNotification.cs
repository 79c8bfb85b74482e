// Stand-in for the event API's PushNotification controller: keeps each Firebase token with its device
// (and the user of the Token header when logged in) in AccountLog.
using EventServer.Models.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class PushNotification
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("PushNotification");

            // Sent at start and on every token refresh, with or without a login.
            group.MapPost("Register", (HttpRequest request, DataStore store, PushRegistration registration) =>
            {
                if (string.IsNullOrWhiteSpace(registration?.FirebaseToken))
                    return Results.BadRequest();
                AccountLog.For(store).RegisterPush(registration, Marks.Caller(request, store)?.UserId);
                return Results.Json(true);
            });
        }
    }
}
