// Stand-in for FFImageLoading (not served here): the transformation marker and the facts of a
// loaded image.
namespace FFImageLoading.Work
{
    /// <summary>
    /// An image transformation (FFImageLoading.Transformations). The stand-in has no renderer, so
    /// transformations only carry their settings.
    /// </summary>
    public interface ITransformation
    {
    }

    public class ImageInformation
    {
        public ImageInformation(int originalWidth, int originalHeight)
        {
            OriginalWidth = originalWidth;
            OriginalHeight = originalHeight;
        }

        /// <summary>
        /// Pixel size read from the PNG, GIF or JPEG header; 0 for other formats.
        /// </summary>
        public int OriginalWidth { get; }

        public int OriginalHeight { get; }
    }
}
