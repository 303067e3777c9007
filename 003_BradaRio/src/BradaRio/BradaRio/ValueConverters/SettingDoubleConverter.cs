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
            if (value == null)
            {
                return (double) 0;
            }

            var d = System.Convert.ToDouble(value, culture);
            return isFahrenheit ? (d * 1.8) + 32 : d;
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
                double.TryParse(value?.ToString(), out res);
            }
            
            if (UserSettings.Instance.FahrenheitEnabled)
            {
                return (res -32) / 1.8;
            }

            return res;
        }
    }
}
