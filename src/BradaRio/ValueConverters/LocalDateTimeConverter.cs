/*
 * Shows DateTime values in the device's local time zone; other values pass through.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BradaRio.ValueConverters
{
    public class LocalDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime dateTime)
            {
                // DateTime.ToLocalTime treats Unspecified kind as UTC and leaves values already of
                // Local kind as they are.
                return dateTime.ToLocalTime();
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edited values are not converted back to UTC.
            return value;
        }
    }
}
