/*
 * Wraps the FFImageLoading cached image so its Source, LoadingPlaceholder and ErrorPlaceholder can
 * each be given either an ImageSource or a plain file name string. Each hidden bindable property
 * is declared as object. Its change callback passes the new value through
 * ImagesExtensions.SetImageSource, which resolves strings against the shared image cache, and
 * assigns the result to the matching CLR property. That setter keeps its own copy in a backing
 * field and forwards it to the base property, which is what the loader actually displays.
 */
using Xamarin.Forms;
using ConclaveApp.Helpers;

namespace ConclaveApp.CustomRenderers
{
    public class CachedImage : FFImageLoading.Forms.CachedImage
    {
        /// <summary>
        /// Backing field returned by the getter. It holds the already converted ImageSource or
        /// null, not the raw string that may have been bound.
        /// </summary>
        private ImageSource _LoadingPlaceholder;
        [TypeConverter(typeof(CustomImageConverter))]
        public new ImageSource LoadingPlaceholder
        {
            get
            {
                return _LoadingPlaceholder;
            }
            set
            {
                _LoadingPlaceholder = value;
                base.LoadingPlaceholder = value;
            }
        }

        /// <summary>
        /// Same pattern as LoadingPlaceholder: the getter reads this field, and the setter also
        /// pushes the value to the base ErrorPlaceholder.
        /// </summary>
        private ImageSource _ErrorPlaceholder;
        [TypeConverter(typeof(CustomImageConverter))]
        public new ImageSource ErrorPlaceholder
        {
            get
            {
                return _ErrorPlaceholder;
            }
            set
            {
                _ErrorPlaceholder = value;
                base.ErrorPlaceholder = value;
            }
        }

        private ImageSource _Source;
        [TypeConverter(typeof(CustomImageConverter))]
        public new ImageSource Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
                base.Source = value;
            }
        }

        /// <summary>
        /// Declared as object so a binding may supply a string such as "loading.png". The callback
        /// converts it to an ImageSource before it reaches the base property.
        /// </summary>
        public static readonly new BindableProperty LoadingPlaceholderProperty =
                                    BindableProperty.Create("LoadingPlaceholder", typeof(object), typeof(CachedImage), default(object), propertyChanged: LoadingPlaceholderPropertyChanged);


        private static void LoadingPlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CachedImage).LoadingPlaceholder = ImagesExtensions.SetImageSource(newValue);
        }

        public static readonly new BindableProperty ErrorPlaceholderProperty =
                                    BindableProperty.Create("ErrorPlaceholder", typeof(object), typeof(CachedImage), default(object), propertyChanged: ErrorPlaceholderPropertyChanged);


        private static void ErrorPlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CachedImage).ErrorPlaceholder = ImagesExtensions.SetImageSource(newValue);
        }

        public static readonly new BindableProperty SourceProperty =
                                    BindableProperty.Create("Source", typeof(object), typeof(CachedImage), default(object), propertyChanged: SourcePropertyChanged);


        /// <summary>
        /// An unknown file name, or a value that is neither a string nor an ImageSource, arrives
        /// here as null and clears the base Source.
        /// </summary>
        private static void SourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CachedImage).Source = ImagesExtensions.SetImageSource(newValue);
        }

        public CachedImage()
        { }
    }
}
