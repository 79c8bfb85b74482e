// Stand-in for the event API's Profile controller: a contact's profile from data.json "Profiles" (by ContactId),
// else from the chat's contacts ("Chat"."Contacts"), else from the delegates ("Delegates", by RegId).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using EventServer.Models.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Profile
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            var group = app.MapGroup("Profile");

            // For logged-in users; unknown contact: 404 (the app then shows nothing).
            group.MapGet("GetProfileDetails", (HttpRequest request, DataStore store, int ContactId) =>
            {
                if (Marks.Caller(request, store) == null)
                    return Results.Unauthorized();
                ContactProfile profile;
                lock (store.Sync)
                {
                    profile = (store.Area<List<ContactProfile>>("Profiles") ?? new List<ContactProfile>()).FirstOrDefault(p => p.ContactId == ContactId);
                }
                if (profile != null)
                {
                    return Results.Json(Answer(profile.Name, Event.MediaLink(request, profile.Picture), profile.Designation,
                        profile.CompanyName, profile.Email, profile.PersonalProfile));
                }
                var contact = ChatContact(store, ContactId);
                if (contact != null)
                {
                    return Results.Json(Answer(contact["Name"]?.ToString(), Event.MediaLink(request, contact["Photo"]?.ToString()), contact["Designation"]?.ToString(),
                        contact["OrgName"]?.ToString(), contact["Email"]?.ToString(), null));
                }
                var person = Attendance.FindDelegate(store, ContactId);
                if (person == null)
                    return Results.NotFound();
                return Results.Json(Answer(person["Name"]?.ToString(), Event.MediaLink(request, person["FullPathPhoto"]?.ToString()), person["Designation"]?.ToString(),
                    person["CompanyName"]?.ToString(), person["Email"]?.ToString(), null));
            });
        }

        // The chat's contact (data.json "Chat"."Contacts": ContactId, Name, Designation, OrgName, Email, Photo), or null.
        private static JsonObject ChatContact(DataStore store, int contactId)
        {
            lock (store.Sync)
            {
                var found = (store.Data["Chat"]?["Contacts"] as JsonArray)?.OfType<JsonObject>()
                    .FirstOrDefault(c => c["ContactId"]?.ToString() == contactId.ToString());
                return (JsonObject)found?.DeepClone();
            }
        }

        private static ProfileDetails Answer(string name, string picture, string designation, string company, string email, string personalProfile)
        {
            return new ProfileDetails
            {
                ProfilePicture = picture,
                Name = name,
                Designation = designation,
                CompanyName = company,
                Email = email,
                PersonalProfile = personalProfile,
                IsDesignation = !string.IsNullOrWhiteSpace(designation),
                IsPersonalProfile = !string.IsNullOrWhiteSpace(personalProfile),
            };
        }
    }
}
