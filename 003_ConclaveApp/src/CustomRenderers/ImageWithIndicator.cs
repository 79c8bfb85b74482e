/*
 * Lays a spinner over a cached image in one Grid. Setting Source starts the spinner for a non-null
 * source and hands the source to the image. The image's Finish event, raised on load or failure,
 * hides the spinner again.
 */
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    /// <summary>
    /// An image (URL, file or ImageSource) with a spinner that runs until the image has loaded or
    /// failed.
    /// </summary>
    public class ImageWithIndicator : ContentView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageWithIndicator), default(ImageSource), propertyChanged: OnSourceChanged);

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        readonly FFImageLoading.Forms.CachedImage image;
        readonly ActivityIndicator indicator;

        public ImageWithIndicator()
        {
            image = new FFImageLoading.Forms.CachedImage
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            indicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The update is sent to the main thread so that the indicator is changed from the UI
            // thread.
            image.Finish += (s, e) => Device.BeginInvokeOnMainThread(() => indicator.IsRunning = indicator.IsVisible = false);
            Content = new Grid { Children = { image, indicator } };
        }

        static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ImageWithIndicator)bindable;
            // A null source hides the spinner at once, since no load will follow to hide it.
            view.indicator.IsRunning = view.indicator.IsVisible = newValue != null;
            view.image.Source = (ImageSource)newValue;
        }
    }
}
