/*
 * Starts a file download through Android's DownloadManager, saving it in the public Downloads
 * folder under the given name, which is also the download's title.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using ConclaveApp.Droid.DependencyImplementations;
using ConclaveApp.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(DownloaderImplementation))]
namespace ConclaveApp.Droid.DependencyImplementations
{
    /// <summary>
    /// Hands the file to Android's DownloadManager; MyDownloadReceiver hears when it is done.
    /// </summary>
    public class DownloaderImplementation : IDownloader
    {
        public Task DownloadFile(string link, string fileName)
        {
            var manager = (DownloadManager)Android.App.Application.Context.GetSystemService(Context.DownloadService);
            var request = new DownloadManager.Request(Android.Net.Uri.Parse(link));
            request.SetTitle(fileName);
            request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, fileName);
            // Enqueue only queues the download, so the completed task that follows says nothing
            // about whether the file has arrived.
            manager.Enqueue(request);
            return Task.CompletedTask;
        }
    }
}
