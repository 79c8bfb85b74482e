// Stand-in for Android.App.DownloadManager: Enqueue fetches the URL on a background thread into the
// downloads folder, keeps a row per download and broadcasts ActionDownloadComplete with its id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.OS;

namespace Android.App
{
    public enum DownloadStatus
    {
        Pending = 1,
        Running = 2,
        Paused = 4,
        Successful = 8,
        Failed = 16
    }

    public class DownloadManager
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ExtraDownloadId = "extra_download_id";
        public const string ColumnId = "_id";
        public const string ColumnTitle = "title";
        public const string ColumnUri = "uri";
        public const string ColumnStatus = "status";
        public const string ColumnLocalUri = "local_uri";
        public const string ColumnMediaType = "media_type";

        static readonly string[] Columns = { ColumnId, ColumnTitle, ColumnUri, ColumnStatus, ColumnLocalUri, ColumnMediaType };
        static readonly HttpClient Http = new HttpClient();
        readonly Dictionary<long, object[]> rows = new Dictionary<long, object[]>();
        long lastId;

        internal static DownloadManager Instance { get; } = new DownloadManager();

        /// <summary>
        /// Files go under this machine's local application data folder, whereas Android puts a
        /// public-directory destination in shared external storage.
        /// </summary>
        public static string RootFolder => System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

        public long Enqueue(Request request)
        {
            var uri = request.Uri.ToString();
            // A request with no destination is saved in the downloads folder under the URL's last
            // path segment; Android instead gives it a generated name in its own download cache.
            var fileName = request.SubPath ?? request.Uri.LastPathSegment;
            var path = Path.Combine(RootFolder, request.DirType ?? Android.OS.Environment.DirectoryDownloads, fileName);
            long id;
            lock (rows)
            {
                id = ++lastId;
                rows[id] = new object[] { id, request.Title ?? fileName, uri, (int)DownloadStatus.Pending, null, MediaType(fileName) };
            }
            MainLoop.Context.OperationStarted();
            Task.Run(async () =>
            {
                // The status goes straight from Pending to Successful or Failed, with no Running
                // or Paused phase and no retry, unlike Android's download service.
                var status = DownloadStatus.Failed;
                try
                {
                    var bytes = await Http.GetByteArrayAsync(uri);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, bytes);
                    status = DownloadStatus.Successful;
                }
                catch (Exception)
                {
                }
                lock (rows)
                {
                    rows[id][3] = (int)status;
                    rows[id][4] = status == DownloadStatus.Successful ? Android.Net.Uri.FromFile(path).ToString() : null;
                }
                Context.Broadcast(new Intent(ActionDownloadComplete).PutExtra(ExtraDownloadId, id));
                MainLoop.Context.OperationCompleted();
            });
            return id;
        }

        public ICursor InvokeQuery(Query query)
        {
            // A query without SetFilterById gives no rows here, while Android then returns every
            // download of the app.
            lock (rows)
                return new Cursor(Columns, query.Ids.Where(rows.ContainsKey).Select(i => (object[])rows[i].Clone()).ToList());
        }

        static string MediaType(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".pdf": return "application/pdf";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".txt": return "text/plain";
                case ".doc": return "application/msword";
                case ".docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case ".zip": return "application/zip";
                default: return "application/octet-stream";
            }
        }

        public class Request
        {
            public Request(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            internal Android.Net.Uri Uri { get; }
            internal string Title { get; private set; }
            internal string DirType { get; private set; }
            internal string SubPath { get; private set; }

            public Request SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                DirType = dirType;
                SubPath = subPath;
                return this;
            }
        }

        public class Query
        {
            internal long[] Ids { get; private set; } = new long[0];

            public Query SetFilterById(params long[] ids)
            {
                Ids = ids;
                return this;
            }
        }

        class Cursor : ICursor
        {
            readonly string[] columns;
            readonly List<object[]> data;
            int position = -1;

            public Cursor(string[] columns, List<object[]> data)
            {
                this.columns = columns;
                this.data = data;
            }

            public int Count => data.Count;

            public bool MoveToFirst()
            {
                position = 0;
                return data.Count > 0;
            }

            public bool MoveToNext()
            {
                position++;
                return position < data.Count;
            }

            public int GetColumnIndex(string columnName)
            {
                return Array.IndexOf(columns, columnName);
            }

            public int GetInt(int columnIndex)
            {
                return Convert.ToInt32(data[position][columnIndex]);
            }

            public long GetLong(int columnIndex)
            {
                return Convert.ToInt64(data[position][columnIndex]);
            }

            public string GetString(int columnIndex)
            {
                return data[position][columnIndex]?.ToString();
            }

            public void Close()
            {
            }
        }
    }
}
