/*
 * Picks a highlight brush for a step in a WPF binding: Aqua when the bound integer equals the
 * converter parameter, White otherwise. Converting back is not supported.
 */
using System;
using System.Windows.Data;

using Sys_Brushes = System.Windows.Media.Brushes;

namespace DSOGen3.SParameters.Converters
{
    internal class StateBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int. The parameter is parsed from its string form, so "3"
            // matches 3.
            if ((int)value == int.Parse(parameter.ToString()))
                return Sys_Brushes.Aqua;
            else
                return Sys_Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
