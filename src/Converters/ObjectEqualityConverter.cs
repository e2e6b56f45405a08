using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class ObjectEqualityConverter : IValueConverter
    {
        /// <summary>
        /// True when the value equals the parameter. Checking writes the parameter back; unchecking
        /// writes nothing.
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
