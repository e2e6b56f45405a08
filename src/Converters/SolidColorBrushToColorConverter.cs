/*
 * Converts a SolidColorBrush to its Color, and a Color back into a newly made brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DSOGen3.Converters
{
    public class SolidColorBrushToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other value, such as null or another kind of brush, gives Binding.DoNothing and
            // leaves the target unchanged.
            return value is SolidColorBrush brush ? brush.Color : Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new SolidColorBrush((Color)value);
        }
    }
}
