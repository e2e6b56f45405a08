using System;
using System.Windows.Data;
using Fenlato.DSO.DotNet.SystemFramework;

namespace DSOGen3.Converters
{
    public class ModeConverter : IValueConverter
    {
        /// <summary>
        /// The signal coding becomes the path of its icon in the current theme.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return App.Context.GetSignalCodingIcon((SignalCodingEnum)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
