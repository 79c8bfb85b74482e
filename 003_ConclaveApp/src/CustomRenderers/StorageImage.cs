/*
 * Image view whose Source accepts an ImageSource or a file name string. Strings are converted
 * through ImagesExtensions so they resolve against the shared cache, and CustomImageConverter
 * sends XAML string values through the same path.
 */
using System;
using Xamarin.Forms;
using ConclaveApp.Helpers;

namespace ConclaveApp.CustomRenderers
{
    public class StorageImage : Image
    {
        private ImageSource _source;
        [TypeConverter(typeof(CustomImageConverter))]
        public new object Source
        {
            get
            {
                return _source;
            }
            set
            {
                // The callback has already converted the value, so converting again here leaves an
                // ImageSource unchanged.
                _source = ImagesExtensions.SetImageSource(value);
                base.Source = _source;
            }
        }

        public static readonly new BindableProperty SourceProperty =
                                    BindableProperty.Create("Source", typeof(object), typeof(StorageImage), default(object), propertyChanged: SourcePropertyChanged);


        private static void SourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as StorageImage).Source = ImagesExtensions.SetImageSource(newValue);
        }

        public StorageImage()
        { }
    }

    public class CustomImageConverter : TypeConverter
    {
        public static Func<string> GetFolderName;
        public override bool CanConvertFrom(Type sourceType)
        {
            return base.CanConvertFrom(sourceType);
        }
        /// <summary>
        /// Uses the same cached lookup as bound strings, so a name written in XAML and one bound at
        /// run time share one instance.
        /// </summary>
        public override object ConvertFromInvariantString(string value)
        {
            return value.ConvertFromInvariantString();
        }
    }
}
