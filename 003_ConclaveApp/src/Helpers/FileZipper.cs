/*
 * File-system helpers for the asset folder: UnZipFileAsync awaits a stream, wipes the target
 * folder and extracts the zip into it while reporting progress, and the other methods delete,
 * test, count and list files, with the delete helpers sending errors to TrackError instead of
 * throwing.
 */
using ConclaveApp.CommonUtilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace ConclaveApp.Helpers
{
    public static class FileZipper
    {
        public static async Task UnZipFileAsync(Task<Stream> GetStream, string SaveLocation, IProgress<string> progress)
        {
            Stream stream = null;
            try
            {
                stream = await GetStream.ConfigureAwait(false);
                progress?.Report("Extracting the assets...");
                var archive = new ZipArchive(stream);
                // Clearing first keeps ExtractToDirectory from failing on files that already
                // exist; DeleteFolder swallows its own errors, so a failed delete shows up here as
                // an extract error.
                DeleteFolder(SaveLocation);
                archive.ExtractToDirectory(SaveLocation);
                progress?.Report("Extracting complete");
            }
            finally
            {
                // Disposes the stream even when awaiting or extracting throws.
                stream?.Dispose();
            }
        }
        public static void DeleteIfExist(string basePath, IEnumerable<string> paths)
        {
            try
            {
                // The first failing delete ends the loop, so the remaining paths are left;
                // File.Delete does not throw for a file that is simply missing.
                foreach (var path in paths)
                {
                    var fullpath = Path.Combine(basePath, path);
                    File.Delete(fullpath);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        public static void DeleteFolder(string dirPath)
        {
            try
            {
                if (Directory.Exists(dirPath))
                {
                    Directory.Delete(dirPath, true);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        public static bool IsFolderExists(string fullName)
        {
            return Directory.Exists(fullName);
        }
        public static int? TotalNumberFilesInFolder(string path)
        {
            // A missing folder is created and reported as 0 files; otherwise only top-level files
            // are counted.
            if (!IsFolderExists(path))
            {
                Directory.CreateDirectory(path);

                return 0;
            }
            var dirInfo = new DirectoryInfo(path);
            return dirInfo?.EnumerateFiles()?.Count();
        }
        public static FileInfo[] ReadFiles(string path)
        {
            var directory = new DirectoryInfo(path);
            return directory.GetFiles();
        }

    }
}
