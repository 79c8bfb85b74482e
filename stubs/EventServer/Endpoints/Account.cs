// Stand-in for the event API's Account controller: the login screen, sign-in against data.json "Users",
// login status, and the forgotten-password request (AccountLog).
using System;
using System.Collections.Generic;
using System.Linq;
using EventServer.Models.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Account
    {
        public class LogInInput
        {
            public string Email { get; set; }
            public string Password { get; set; }
        }

        // The app's UserDetails.
        public class UserDetails
        {
            public int UserId { get; set; }
            public string UserName { get; set; }
            public string Email { get; set; }
            public string UserToken { get; set; }
            public bool IsRegComplete { get; set; }
        }

        public class ConfirmEmailDetail
        {
            public int RegId { get; set; }
        }

        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Account");

            group.MapGet("GetLogInView", (DataStore store, long EventId) =>
            {
                if (EventId != store.Event.EventId)
                    return Results.NotFound();
                lock (store.Sync)
                {
                    var view = store.Area<LoginView>("LoginView");
                    return view == null ? Results.NotFound() : Results.Json(view);
                }
            });

            // Wrong e-mail or password: JSON null (the app's "Invalid email or password."). A user whose registration
            // is incomplete gets IsRegComplete false and no token. Otherwise the user's token, also as header Token.
            group.MapPost("LogIn", (HttpResponse response, DataStore store, LogInInput input) =>
            {
                var user = FindByEmail(store, input?.Email).FirstOrDefault(u => u.Password == input.Password);
                if (user == null)
                    return Results.Content("null", "application/json");
                var details = new UserDetails
                {
                    UserId = user.UserId,
                    UserName = user.UserName,
                    Email = user.Email,
                    UserToken = user.IsRegComplete ? user.UserToken : null,
                    IsRegComplete = user.IsRegComplete,
                };
                if (details.UserToken != null)
                    response.Headers["Token"] = details.UserToken;
                return Results.Json(details);
            });

            // Status 1 logged in, 0 logged out. Sent on logout after the app dropped its token, so no Token check.
            group.MapGet("UpdateLoginStatus", (DataStore store, int UserId, int Status) =>
            {
                if (!store.Users.Any(u => u.UserId == UserId))
                    return Results.NotFound();
                if (Status != 0 && Status != 1)
                    return Results.BadRequest();
                AccountLog.For(store).SetLoginStatus(UserId, Status);
                return Results.Json(true);
            });

            // The registrations with that e-mail (RegId = the user's id); unknown e-mail: [].
            group.MapGet("ConfirmEmail", (DataStore store, string Email) =>
                Results.Json(FindByEmail(store, Email).Select(u => new ConfirmEmailDetail { RegId = u.UserId }).ToList()));

            // Records the reset request of a known registration: true; unknown: false.
            group.MapGet("ForgetPassword", (DataStore store, int RegId) =>
            {
                var user = store.Users.FirstOrDefault(u => u.UserId == RegId);
                if (user == null)
                    return Results.Json(false);
                AccountLog.For(store).AddPasswordRequest(user.UserId, user.Email);
                return Results.Json(true);
            });
        }

        private static IEnumerable<Models.User> FindByEmail(DataStore store, string email)
        {
            email = email?.Trim();
            if (string.IsNullOrEmpty(email))
                return Enumerable.Empty<Models.User>();
            return store.Users.Where(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        }
    }
}
