// Stand-in for FFImageLoading.Forms (not served here): the arguments of CachedImage's Success and
// Finish events.
using System;
using FFImageLoading.Work;

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation)
            {
                ImageInformation = imageInformation;
            }

            public ImageInformation ImageInformation { get; }
        }

        /// <summary>
        /// Raised after every load, whether it worked or not.
        /// </summary>
        public class FinishEventArgs : EventArgs
        {
        }
    }
}
