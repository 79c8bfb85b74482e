// Stand-in for FFImageLoading.Transformations (not served here): rounds an image's corners with an
// optional border. No renderer exists here, so it only carries the settings XAML gives it.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class RoundedTransformation : ITransformation
    {
        public string BorderHexColor { get; set; }

        public double BorderSize { get; set; }
    }
}
