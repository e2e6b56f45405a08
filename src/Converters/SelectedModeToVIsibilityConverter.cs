using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class SelectedModeToVIsibilityConverter : IValueConverter
    {
        /// <summary>
        /// Gives a column's hidden state: the statistics columns show only in continuous capture,
        /// where results accumulate over several captures.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (CaptureModes)value != CaptureModes.Continuous;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
