/*
 * Saves a stream to a file in a fixed Android storage folder after a storage permission check, and
 * the async overloads run the same work through Task.Run.
 */
using Plugin.Permissions.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ConclaveApp.Helpers
{
    internal static class FileHelper
    {
        static readonly string RootDir = "/storage/emulated/0/pdfjs";
        public static Task<string> SaveFileAsync(string fileName, Stream inputStream)
        {
            return Task.Run(() => SaveFile(fileName, inputStream));
        }
        /// <summary>
        /// Opens and disposes its own stream, while the other overload leaves the caller's stream
        /// open.
        /// </summary>
        public static Task<string> SaveFileAsync(string fileName, Func<Stream> inputStream)
        {
            return Task.Run(() =>
            {
                using var stream = inputStream.Invoke();
                return SaveFile(fileName, stream);
            });
        }
        public static string SaveFile(string fileName, Stream inputStream)
        {
            // Waits synchronously for the permission check to finish.
            GeneralMethods.PermissionChecker(Permission.Storage, "Permission is required to view this file.").GetAwaiter().GetResult();
            if (!Directory.Exists(RootDir))
            {
                Directory.CreateDirectory(RootDir);
            }
            var savePath = Path.Combine(RootDir, fileName);
            using var m = new MemoryStream();
            inputStream.CopyTo(m);
            // Buffers the whole stream in memory, then replaces any file with the same name.
            File.WriteAllBytes(savePath, m.ToArray());
            return savePath;
        }
    }
}
