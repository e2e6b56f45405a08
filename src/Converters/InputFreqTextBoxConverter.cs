using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class InputFreqTextBoxConverter : IValueConverter
    {
        /// <summary>
        /// The input frequency as the user-defined box shows it, in the same form the panel
        /// writes into the box itself.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
