using System;
using System.Globalization;
using Xamarin.Forms;

namespace ConclaveApp.Helpers.Converters
{
    /// <summary>
    /// A text that is not empty or blank gives true (e.g. to show a field only when it has text).
    /// </summary>
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrWhiteSpace(value?.ToString());

        // Bindings that write back get nothing to change.
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
