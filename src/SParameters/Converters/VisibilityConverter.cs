/*
 * Maps the bound integer to a visibility name, with 6 as the special case. With any non-null
 * parameter, 6 gives Visible and other values Collapsed; without one, the result is inverted.
 */
using System;
using System.Windows.Data;

namespace DSOGen3.SParameters.Converters
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
            {
                if ((int)value == 6) return "Visible"; else return "Collapsed";
            }
            if ((int)value == 6) return "Collapsed"; else return "Visible";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
