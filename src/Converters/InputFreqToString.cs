using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class InputFreqToString : IValueConverter
    {
        /// <summary>
        /// The device's input frequency becomes its "Rate/N" entry at the device's line rate, or
        /// "User-Defined" when no entry of AvailableInputFrequencies has that divider.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = Common.ConvertInputFreqToString((double)value, App.Context.DSODevice.ConfigurationData.LineRate);
            return App.Context.AvailableInputFrequencies.Contains(text) ? text : "User-Defined";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
