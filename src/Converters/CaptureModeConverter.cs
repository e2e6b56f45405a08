using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class CaptureModeConverter : IValueConverter
    {
        /// <summary>
        /// The run button is labelled with the capture mode's name, as in its drop-down items.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((CaptureModes)value).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
