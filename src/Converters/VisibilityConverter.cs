/*
 * Turns a bool into Visible or Collapsed and a Visibility back into a bool, with Inverted swapping
 * the two results.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class VisibilityConverter : IValueConverter
    {
        public bool Inverted { get; set; }

        /// <summary>
        /// True gives Visible and false Collapsed; Inverted swaps them.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, true) != Inverted ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden counts as not visible: with Inverted false, Hidden and Collapsed both give
            // false, and with Inverted true both give true.
            return Equals(value, Visibility.Visible) != Inverted;
        }
    }
}
