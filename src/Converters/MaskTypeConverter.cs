using System;
using System.Windows.Data;
using Fenlato.DSO.DotNet.SystemFramework;

namespace DSOGen3.Converters
{
    public class MaskTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The combo box lists every mask type in declaration order, so its index picks the type.
        /// No selection (-1) leaves the source unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int index = (int)value;
            if (index < 0)
                return Binding.DoNothing;
            return Enum.GetValues(typeof(maskType)).GetValue(index);
        }
    }
}
