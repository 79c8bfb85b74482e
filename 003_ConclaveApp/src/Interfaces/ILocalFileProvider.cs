/*
 * Saves a stream to a named local file asynchronously, and gives the path of a named file if one
 * exists.
 */
using System.Threading.Tasks;
using System.IO;

namespace ConclaveApp.Interfaces
{
    public interface ILocalFileProvider
    {
        Task<string> SaveFileToDisk(Stream stream, string fileName);
        string GetFilePathIfExist(string fileName);
    }
}
