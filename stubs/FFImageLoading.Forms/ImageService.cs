// Stand-in for FFImageLoading (not served here): the service the Android head initialises with
// its configuration. CachedImage reads the configuration from it.
using FFImageLoading.Config;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration)
        {
            Config = configuration ?? new Configuration();
        }
    }
}
