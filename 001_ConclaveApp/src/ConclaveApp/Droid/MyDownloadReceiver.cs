/*
 * Reacts to DownloadManager completion broadcasts, which MainActivity registers it for.
 * FileHelper.GetCursor supplies the row for the finished download. A successful status shows an
 * alert whose Open action passes that cursor to FileHelper.OpenFile. A failed status shows a
 * toast, and any other status does nothing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ConclaveApp.Droid.DependencyImplementations;
using ConclaveApp.Helpers;
using Debug = System.Diagnostics.Debug;

namespace ConclaveApp.Droid
{
    public class MyDownloadReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            try
            {
                ICursor cursor = FileHelper.GetCursor(context, intent);
                if (cursor != null)
                {
                    var reason = (DownloadStatus)cursor.GetInt(cursor.GetColumnIndex(DownloadManager.ColumnStatus));
                    switch (reason)
                    {
                        case DownloadStatus.Successful:
                            AlertMessageImplementation alertMessage = new AlertMessageImplementation();
                            // The lambda captures the cursor, which is only read when the user
                            // taps Open, after OnReceive has returned.
                            alertMessage.ShowAlertWithAction("File is downloaded.", "Open", () =>
                            {
                                FileHelper fileHelper = new FileHelper();
                                fileHelper.OpenFile(context, intent, cursor);
                            });

                            break;
                        case DownloadStatus.Failed:
                            AlertMessageImplementation.ShowToastMessage("Downloading failed");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is sent to AppCenterMethods.TrackError rather than escaping the
                // broadcast callback.
                AppCenterMethods.TrackError(ex);
            }
        }

    }
}
