using System;
using System.Windows;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class VisibleHiddenConverter : IValueConverter
    {
        public bool Invert { get; set; }

        /// <summary>
        /// True gives Visible and false Hidden, so the element keeps its space; Invert swaps them.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, true) != Invert ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, Visibility.Visible) != Invert;
        }
    }
}
