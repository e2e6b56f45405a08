using System;
using System.Windows;
using System.Windows.Data;
using Fenlato.DSO.DotNet.SystemFramework;

namespace DSOGen3.Converters
{
    public class DeviceFeaturesConverter : IValueConverter
    {
        /// <summary>
        /// typeof(Visibility) gives Visible or Collapsed; typeof(bool) gives whether the control
        /// is enabled.
        /// </summary>
        public Type CheckType { get; set; }

        /// <summary>
        /// A feature the device keeps occult is hidden and disabled; any other support shows it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool shown = IsShown(value);
            if (CheckType == typeof(Visibility))
                return shown ? Visibility.Visible : Visibility.Collapsed;
            return shown;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal static bool IsShown(object value)
        {
            return value is FeatureSupportType support && support != FeatureSupportType.Occult;
        }
    }
}
