using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class ChannelToIntConverter : IValueConverter
    {
        /// <summary>
        /// A channel number of any integer type becomes an int, and goes back as the source's type.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ChangeType(value, targetType);
        }
    }
}
