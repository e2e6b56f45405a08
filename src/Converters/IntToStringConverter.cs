using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class IntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }

        /// <summary>
        /// Text that is not a whole number leaves the source unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return int.TryParse(value as string, out int number) ? number : Binding.DoNothing;
        }
    }
}
