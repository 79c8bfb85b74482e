using Android.App;
using Android.Content;
using Android.Database;

namespace ConclaveApp.Droid.DependencyImplementations
{
    public class FileHelper
    {
        /// <summary>
        /// The DownloadManager row of the download the intent reports, positioned on that row;
        /// null when there is none.
        /// </summary>
        public static ICursor GetCursor(Context context, Intent intent)
        {
            var downloadId = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
            var manager = (DownloadManager)context.GetSystemService(Context.DownloadService);
            var cursor = manager.InvokeQuery(new DownloadManager.Query().SetFilterById(downloadId));
            return cursor.MoveToFirst() ? cursor : null;
        }

        /// <summary>
        /// Opens the downloaded file in the app registered for its type.
        /// </summary>
        public void OpenFile(Context context, Intent intent, ICursor cursor)
        {
            var localUri = cursor.GetString(cursor.GetColumnIndex(DownloadManager.ColumnLocalUri));
            var mediaType = cursor.GetString(cursor.GetColumnIndex(DownloadManager.ColumnMediaType));
            var viewIntent = new Intent(Intent.ActionView);
            viewIntent.SetDataAndType(Android.Net.Uri.Parse(localUri), mediaType);
            viewIntent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
            context.StartActivity(viewIntent);
        }
    }
}
