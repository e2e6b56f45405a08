/*
 * Maps a CaptureStatus to the color that Common.CaptureStatusToColorDic holds for it, so a status
 * indicator takes its color from that table; converting back throws.
 */
using System;
using System.Windows.Data;

namespace DSOGen3.Converters
{
    public class CaptureStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Common.CaptureStatusToColorDic[(CaptureStatus)value];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
