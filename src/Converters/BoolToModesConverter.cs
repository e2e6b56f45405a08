using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class BoolToModesConverter : IValueConverter
    {
        /// <summary>
        /// The parameter is the Modes value of the button. The button is checked when it is the
        /// selected mode; checking it selects that mode, and unchecking changes nothing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, true) ? parameter : Binding.DoNothing;
        }
    }
}
