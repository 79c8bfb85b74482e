/*
 * Turns image file names into ImageSource objects and caches one instance per name, so repeated
 * requests share it. GetFolderName must be set before the first non-empty lookup; it supplies the
 * directory joined to each name.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;
using ConclaveApp.Helpers;

namespace ConclaveApp.CustomRenderers
{
    public static class ImagesExtensions
    {
        public static Func<string> GetFolderName;
        private static readonly Dictionary<string, ImageSource> CachedImageSources = new Dictionary<string, ImageSource>();

        internal static object ConvertFromInvariantString(this string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                {
                    return null;
                }

                // The cache key is the bare name, so a later change to GetFolderName has no effect
                // until ClearCachedImageSources empties the cache.
                if (CachedImageSources.TryGetValue(value, out var CachedImageSourceInstance))
                {
                    return CachedImageSourceInstance;
                }

                var ImageSourceInstance = ImageSource.FromFile(Path.Combine(GetFolderName.Invoke(), value));

                CachedImageSources.Add(value, ImageSourceInstance);

                return ImageSourceInstance;
            }
            catch (Exception ex)
            {
                // Errors, such as an unset GetFolderName, are reported here and return null
                // instead of an image.
                AppCenterMethods.TrackError(ex);
                return null;
            }
        }

        public static void ClearCachedImageSources()
        {
            try
            {
                CachedImageSources?.Clear();
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        internal static ImageSource SetImageSource(object newValue)
        {
            // Strings go through the cache. An ImageSource passes through unchanged, and any other
            // type, including null, yields null.
            if (newValue is string textValue)
            {
                return (ImageSource)textValue.ConvertFromInvariantString();
            }
            else
            {
                return newValue as ImageSource;
            }
        }
    }
}
