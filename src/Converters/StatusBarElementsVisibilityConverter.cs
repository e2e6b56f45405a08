using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class StatusBarElementsVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// The values are: connected, a further condition, and the device's probe feature for the
        /// element (or a flag). The element shows only when all three hold.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool shown = values.All(v => v is bool flag ? flag : DeviceFeaturesConverter.IsShown(v));
            return shown ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
