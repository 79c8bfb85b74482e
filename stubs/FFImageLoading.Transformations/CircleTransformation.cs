// Stand-in for FFImageLoading.Transformations (not served here): crops an image to a circle.
// No renderer exists here, so it is a marker in CachedImage.Transformations.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
    }
}
