/*
 * Dependency-service implementation of ILocalFileProvider that saves and looks up files by name in
 * the MyDocuments folder.
 */
using ConclaveApp.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(ConclaveApp.Helpers.LocalFileProvider))]

namespace ConclaveApp.Helpers
{
    public class LocalFileProvider : ILocalFileProvider
    {
        private readonly string _rootDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        public async Task<string> SaveFileToDisk(Stream stream, string fileName)
        {
            if (!Directory.Exists(_rootDir))
            {
                Directory.CreateDirectory(_rootDir);
            }
            var filePath = Path.Combine(_rootDir, fileName);
            using (var memoryStream = new MemoryStream())
            {
                // Copies the whole stream into memory before writing and replaces any file of that
                // name; the caller's stream is left open.
                await stream.CopyToAsync(memoryStream);
                File.WriteAllBytes(filePath, memoryStream.ToArray());
            }
            return filePath;
        }

        public string GetFilePathIfExist(string fileName)
        {
            var filePath = Path.Combine(_rootDir, fileName);
            // Gives null instead of a path when the file is absent.
            return File.Exists(filePath) ? filePath : null;
        }
    }
}
