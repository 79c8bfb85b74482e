// Stand-in for the event API's download folder: files the server made from what was asked (reports, PDFs),
// kept in memory and served with GET at Files/{name}.
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EventServer.Endpoints
{
    public static class Files
    {
        private class Made
        {
            public int Count;
            public readonly ConcurrentDictionary<string, (byte[] Content, string ContentType)> Files = new ConcurrentDictionary<string, (byte[] Content, string ContentType)>();
        }

        private static readonly ConditionalWeakTable<DataStore, Made> made = new ConditionalWeakTable<DataStore, Made>();

        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapGet("Files/{name}", (string name, DataStore store) =>
                made.GetValue(store, _ => new Made()).Files.TryGetValue(name, out var file)
                    ? Results.File(file.Content, file.ContentType, name)
                    : Results.NotFound());
        }

        /// <summary>
        /// Keeps the file under a new unique name made from name (e.g. Projects.pdf -> Projects-3.pdf) and returns
        /// its absolute URL on the address the request came in on.
        /// </summary>
        public static string Publish(DataStore store, HttpRequest request, string name, byte[] content, string contentType = "application/pdf")
        {
            var files = made.GetValue(store, _ => new Made());
            var unique = Path.GetFileNameWithoutExtension(name) + "-" + Interlocked.Increment(ref files.Count) + Path.GetExtension(name);
            files.Files[unique] = (content, contentType);
            return Common.BaseAddress(request) + "Files/" + unique;
        }
    }
}
