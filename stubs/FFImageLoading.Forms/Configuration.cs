// Stand-in for FFImageLoading (not served here): the settings MainActivity passes to
// ImageService.Initialize. With VerboseLogging, CachedImage writes failed loads to Console.Error.
namespace FFImageLoading.Config
{
    public class Configuration
    {
        public bool VerboseLogging { get; set; }

        public bool VerbosePerformanceLogging { get; set; }

        public bool VerboseMemoryCacheLogging { get; set; }

        public bool VerboseLoadingCancelledLogging { get; set; }
    }
}
