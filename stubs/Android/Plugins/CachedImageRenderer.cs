// Stand-in for FFImageLoading.Forms.Platform.CachedImageRenderer (Android): Init only; the
// FFImageLoading stand-in loads images itself.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
