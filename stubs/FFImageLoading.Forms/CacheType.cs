// Stand-in for FFImageLoading (not served here): the cache choice XAML sets (CacheType="All").
// Carried only; the stand-in loads every image anew.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All,
        Memory,
        Disk,
        None
    }
}
