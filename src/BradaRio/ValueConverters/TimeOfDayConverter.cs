using System;
using System.Globalization;
using Xamarin.Forms;

namespace BradaRio.ValueConverters
{
    // A DateTime as its time of day (for a TimePicker), and a time of day back as today at that time.
    public class TimeOfDayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values other than DateTime pass through unchanged.
            return value is DateTime dateTime ? dateTime.TimeOfDay : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The date is today's date at conversion, not the date of the bound value.
            return value is TimeSpan time ? DateTime.Today.Add(time) : value;
        }
    }
}
