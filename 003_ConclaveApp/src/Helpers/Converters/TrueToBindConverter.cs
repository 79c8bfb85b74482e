using System;
using System.Globalization;
using Xamarin.Forms;

namespace ConclaveApp.Helpers.Converters
{
    /// <summary>
    /// Passes the value on only when the parameter is true (or absent); otherwise the target keeps
    /// its value.
    /// </summary>
    public class TrueToBindConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null || (bool.TryParse(parameter.ToString(), out var bind) && bind))
                return value;
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}
