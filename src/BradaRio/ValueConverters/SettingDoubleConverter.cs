/*
 * Shows stored Celsius doubles in Fahrenheit when the shared user setting asks for it, and
 * converts edits back to Celsius.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BradaRio.ValueConverters
{
    public class SettingDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isFahrenheit = UserSettings.Instance.FahrenheitEnabled;
            if (value is Double d && isFahrenheit )
            {
                // For example, 20 °C becomes 20 × 1.8 + 32 = 68 °F.
                return (d * 1.8) + 32;
            }

            // A null value displays as 0 in either unit.
            if (value == null)
            {
                return (double) 0;
            }
            
            return (double) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double res;
            if (value is Double d)
            {
                res = d;
            }
            else
            {
                // TryParse leaves res at 0 when the text is null or unparsable, so bad input
                // stores 0 °C (or about -17.8 °C in Fahrenheit mode).
                double.TryParse(value?.ToString(), out res);
            }
            
            if (UserSettings.Instance.FahrenheitEnabled)
            {
                // For example, 68 °F becomes (68 − 32) / 1.8 = 20 °C.
                return (res -32) / 1.8;
            }

            return res;
        }
    }
}
