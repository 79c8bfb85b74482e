/*
 * Cached image that, after each successful load, sets its HeightRequest to App.Width times the
 * source's height-to-width ratio; an 800 by 400 image at App.Width 360 requests 180.
 */
namespace ConclaveApp.CustomRenderers
{
    using FFImageLoading.Forms;
    using Xamarin.Forms;

    public class CustomFFImageLoading : CachedImage
    {
        double FinalHeightRequest;
        public CustomFFImageLoading()
        {
            Success += CustomFFImageLoading_Success;
        }

        void CustomFFImageLoading_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            HeightRequest = (App.Width) * ((double)e.ImageInformation.OriginalHeight / (double)e.ImageInformation.OriginalWidth);
        }
    }
}
