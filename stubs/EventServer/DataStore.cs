// Stand-in for the event API's database: data.json and assets/ loaded once, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using EventServer.Models;

namespace EventServer
{
    public class DataStore
    {
        // Same names as written (PascalCase), as data.json and the app's models use them.
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = null, PropertyNameCaseInsensitive = true };

        private readonly Lazy<byte[]> assetsZip;

        public string DataDir { get; }
        public string AssetsDir { get; }

        // Lock this while reading or changing the in-memory state from a request.
        public object Sync { get; } = new object();

        // The whole data.json (top-level keys per area); areas without a typed list yet are read from here.
        public JsonObject Data { get; }

        public EventInfo Event { get; }
        public List<User> Users { get; }

        public DataStore(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            AssetsDir = Path.Combine(DataDir, "assets");
            Data = JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "data.json"))).AsObject();
            Event = Area<EventInfo>("Event");
            Users = Area<List<User>>("Users") ?? new List<User>();
            assetsZip = new Lazy<byte[]>(BuildAssetsZip);
        }

        public T Area<T>(string key)
        {
            var node = Data[key];
            return node == null ? default : node.Deserialize<T>(Json);
        }

        public string[] AssetFiles()
        {
            return Directory.Exists(AssetsDir)
                ? Directory.GetFiles(AssetsDir).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToArray()
                : new string[0];
        }

        public DateTime AssetsUpdatedUtc()
        {
            var files = AssetFiles();
            var newest = files.Length == 0 ? DateTime.UnixEpoch : files.Max(f => File.GetLastWriteTimeUtc(f));
            // Whole seconds, as a UTC time.
            return new DateTime(newest.Ticks - newest.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
        }

        // The asset zip, built in memory on first use: flat, file names only.
        public byte[] AssetsZip => assetsZip.Value;

        private byte[] BuildAssetsZip()
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (var file in AssetFiles())
                    {
                        zip.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Optimal);
                    }
                }
                return memory.ToArray();
            }
        }
    }
}
