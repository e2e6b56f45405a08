/*
 * Negates a bool in both directions, so a two-way binding shows and writes back the opposite flag;
 * a null or non-bool value makes the cast throw.
 */
using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class ReverseValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
