/*
 * Shows an enum value in bindings as the text of its DescriptionAttribute, falling back to the
 * value's name.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;
using Xamarin.Forms;

namespace BradaRio.ValueConverters
{
    public class EnumToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any non-enum value display as an empty string.
            if (!(value is Enum))
            {
                return string.Empty;
            }
            return GetDescription((Enum) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private string GetDescription(Enum input)
        {
            var type = input.GetType();
            // Looks up the member by the value's name; a combined flags value or an undefined
            // number has no matching member and falls back to ToString.
            var member = type.GetMember(input.ToString());
            if (member.Length == 0)
            {
                return input.ToString();
            }

            // Only the attribute declared directly on the field is read; a member without one also
            // shows its name.
            var attributes = member[0].GetCustomAttribute<DescriptionAttribute>(false);
            if (attributes == null)
            {
                return input.ToString();
            }
            return attributes.Description;
        }
    }
}
