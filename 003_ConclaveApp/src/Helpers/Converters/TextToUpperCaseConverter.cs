/*
 * Shows bound text in upper case by the current culture's rules; null stays null, and writing back
 * returns the value unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ConclaveApp.Helpers.Converters
{
    public class TextToUpperCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString().ToUpper();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}
