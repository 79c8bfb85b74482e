// Stand-in for Plugin.Media (not served here): the gallery hands over the file the host offered
// (Plugin.HostOffer), the camera a copy of it in a temp folder; nothing offered = cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public int? MaxWidthHeight { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public bool SaveMetaData { get; set; } = true;
    }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public bool AllowCropping { get; set; }
        public int? MaxWidthHeight { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public bool SaveMetaData { get; set; } = true;
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }

    // Never thrown here: every permission is granted.
    public class MediaPermissionException : Exception
    {
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaStandIn Current { get; } = new MediaStandIn();
    }

    public class MediaStandIn
    {
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        // The size options are not applied: the offered file is handed over as it is.
        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var offered = HostOffer.Take();
            if (offered == null)
                return null;
            if (!File.Exists(offered))
                throw new FileNotFoundException("Offered file not found", offered);
            return new MediaFile(offered);
        }

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var offered = HostOffer.Take();
            if (offered == null)
                return null;

            // The shot is saved under a folder of its own, as the camera writes a new file.
            var folder = Path.Combine(Path.GetTempPath(), "camera", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var photo = Path.Combine(folder, Path.GetFileName(offered));
            File.Copy(offered, photo);
            return new MediaFile(photo);
        }
    }
}
