/*
 * Platform service that downloads the file at a link under a given file name, asynchronously.
 */
using System.Threading.Tasks;

namespace ConclaveApp.Interfaces
{
    public interface IDownloader
    {
        Task DownloadFile(string link, string fileName);
    }
}
