// Stand-in for FFImageLoading.Forms (not served here): an Image that loads its Source off the main
// thread (http(s) GET, a file path as given, or a stream), reads the pixel size from the header
// and raises Success and Finish on the main thread. While loading it shows LoadingPlaceholder;
// on failure it shows ErrorPlaceholder and raises Finish only. What it shows is Image.Source.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        private static readonly HttpClient Http = new HttpClient();

        // Counts Source changes, so a load that finishes after a newer one started is dropped.
        private int _loadNumber;

        public static readonly new BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), default(ImageSource),
                propertyChanged: (bindable, oldValue, newValue) => ((CachedImage)bindable).StartLoading());

        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage), default(ImageSource));

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), default(ImageSource));

        public new ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ImageSource LoadingPlaceholder
        {
            get { return (ImageSource)GetValue(LoadingPlaceholderProperty); }
            set { SetValue(LoadingPlaceholderProperty, value); }
        }

        public ImageSource ErrorPlaceholder
        {
            get { return (ImageSource)GetValue(ErrorPlaceholderProperty); }
            set { SetValue(ErrorPlaceholderProperty, value); }
        }

        // Carried only (no cache, no bitmap work, no fade in the stand-in).
        public CacheType CacheType { get; set; } = CacheType.All;

        public bool BitmapOptimizations { get; set; }

        public bool FadeAnimationForCachedImages { get; set; }

        /// <summary>
        /// The list is kept but nothing here applies its entries to the image, unlike
        /// FFImageLoading, which runs each transformation on the decoded bitmap before showing it.
        /// </summary>
        public List<ITransformation> Transformations { get; } = new List<ITransformation>();

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public event EventHandler<CachedImageEvents.FinishEventArgs> Finish;

        private void StartLoading()
        {
            // A load that is still running is not cancelled when Source changes; it runs to the
            // end and the number check drops its result. FFImageLoading instead cancels the
            // running load.
            var number = ++_loadNumber;
            var source = Source;
            if (source == null)
            {
                base.Source = null;
                return;
            }

            base.Source = LoadingPlaceholder;
            Task.Run(async () =>
            {
                try
                {
                    var bytes = await ReadAsync(source).ConfigureAwait(false);
                    if (bytes.Length == 0)
                    {
                        throw new InvalidDataException("The image is empty.");
                    }
                    ReadSize(bytes, out var width, out var height);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (number != _loadNumber)
                        {
                            return;
                        }
                        base.Source = source;
                        Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(new ImageInformation(width, height)));
                        Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs());
                    });
                }
                catch (Exception e)
                {
                    if (ImageService.Instance.Config.VerboseLogging)
                    {
                        Console.Error.WriteLine("[ffimageloading] " + Describe(source) + ": " + e.Message);
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (number != _loadNumber)
                        {
                            return;
                        }
                        base.Source = ErrorPlaceholder;
                        Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs());
                    });
                }
            });
        }

        private static async Task<byte[]> ReadAsync(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uri:
                    return await Http.GetByteArrayAsync(uri.Uri).ConfigureAwait(false);
                case FileImageSource file:
                    return File.ReadAllBytes(file.File);
                case StreamImageSource stream:
                    using (var input = await stream.Stream(CancellationToken.None).ConfigureAwait(false))
                    using (var buffer = new MemoryStream())
                    {
                        await input.CopyToAsync(buffer).ConfigureAwait(false);
                        return buffer.ToArray();
                    }
                default:
                    throw new NotSupportedException(source.GetType().Name + " is not loaded by CachedImage.");
            }
        }

        private static string Describe(ImageSource source)
        {
            switch (source)
            {
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FileImageSource file:
                    return file.File;
                default:
                    return source.GetType().Name;
            }
        }

        /// <summary>
        /// Pixel size from the header: PNG (IHDR), GIF (screen size), JPEG (SOF0/1/2); else 0.
        /// </summary>
        private static void ReadSize(byte[] b, out int width, out int height)
        {
            // Formats other than PNG, GIF and JPEG leave both sizes at 0. FFImageLoading instead
            // reports the size of the decoded bitmap for any format it can decode.
            width = 0;
            height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
            }
            else if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            {
                width = b[6] | b[7] << 8;
                height = b[8] | b[9] << 8;
            }
            else if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                // Segments: FF marker, 2-byte length (counting itself), data.
                var i = 2;
                while (i + 8 < b.Length && b[i] == 0xFF)
                {
                    var marker = b[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    if (marker == 0xC0 || marker == 0xC1 || marker == 0xC2)
                    {
                        height = b[i + 5] << 8 | b[i + 6];
                        width = b[i + 7] << 8 | b[i + 8];
                        return;
                    }
                    i += 2 + (b[i + 2] << 8 | b[i + 3]);
                }
            }
        }
    }
}
