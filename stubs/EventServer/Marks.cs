// Stand-in for the event API's per-user marks: bookmarked delegates and projects (Delegate/BookMarkDelegate)
// and favourite programme sessions (ProgramSchedule/SaveFavouriteBookMark). In memory, one set per server.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Http;
using EventServer.Models;

namespace EventServer
{
    public class Marks
    {
        // Kinds of marked ids.
        public const string Delegate = "Delegate";
        public const string Project = "Project";
        public const string Session = "Session";

        private static readonly ConditionalWeakTable<DataStore, Marks> all = new ConditionalWeakTable<DataStore, Marks>();

        private readonly Dictionary<(int UserId, string Kind), HashSet<int>> sets = new Dictionary<(int UserId, string Kind), HashSet<int>>();

        // The marks of one server (its DataStore).
        public static Marks For(DataStore store)
        {
            return all.GetValue(store, _ => new Marks());
        }

        public bool Has(int userId, string kind, int id)
        {
            lock (sets)
            {
                return sets.TryGetValue((userId, kind), out var set) && set.Contains(id);
            }
        }

        public void Set(int userId, string kind, int id, bool on)
        {
            lock (sets)
            {
                if (!sets.TryGetValue((userId, kind), out var set))
                {
                    set = new HashSet<int>();
                    sets[(userId, kind)] = set;
                }
                if (on)
                    set.Add(id);
                else
                    set.Remove(id);
            }
        }

        // Flips the mark; returns whether it is set now.
        public bool Toggle(int userId, string kind, int id)
        {
            lock (sets)
            {
                var on = !Has(userId, kind, id);
                Set(userId, kind, id, on);
                return on;
            }
        }

        public int[] Ids(int userId, string kind)
        {
            lock (sets)
            {
                return sets.TryGetValue((userId, kind), out var set) ? set.OrderBy(x => x).ToArray() : new int[0];
            }
        }

        // The user of the request's Token header (users in data.json), or null.
        public static User Caller(HttpRequest request, DataStore store)
        {
            string token = request.Headers["Token"];
            if (string.IsNullOrEmpty(token))
                return null;
            return store.Users.FirstOrDefault(u => u.UserToken == token);
        }
    }
}
