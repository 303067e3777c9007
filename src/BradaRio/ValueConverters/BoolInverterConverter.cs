/*
 * Flips a bound boolean in both directions for XAML bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BradaRio.ValueConverters
{
    public class BoolInverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, null included, converts to true.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that are not bool come back unchanged.
            return value is bool b ? !b : value;
        }
    }
}
