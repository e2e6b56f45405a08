using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Fenlato.DSO.DotNet.SystemFramework;

namespace DSOGen3.Converters
{
    public class PatternContentConverter : IValueConverter
    {
        private const string SSPRQ = "SSPRQ";

        /// <summary>
        /// A pattern, or the list of supported patterns, becomes the text the pattern combo box
        /// shows: its length, e.g. "127". The parameter tells whether the coding is PAM4; there the
        /// 65535 symbol pattern is the SSPRQ and shows as "SSPRQ".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isPam4 = Equals(parameter, true);
            if (value is IEnumerable<PATTERN> patterns)
                return patterns.Select(p => ToText(p, isPam4)).ToList();
            return ToText((PATTERN)value, isPam4);
        }

        /// <summary>
        /// "SSPRQ" goes back to the 65535 pattern and any other text to the pattern of that
        /// length; text that is not a number leaves the source unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IEnumerable<string> texts)
                return new ObservableCollection<PATTERN>(texts.Select(ToPattern));
            string text = value?.ToString();
            if (text != SSPRQ && !int.TryParse(text, out _))
                return Binding.DoNothing;
            return ToPattern(text);
        }

        private static string ToText(PATTERN pattern, bool isPam4)
        {
            return isPam4 && pattern == PATTERN.Pattern65535 ? SSPRQ : ((int)pattern).ToString();
        }

        private static PATTERN ToPattern(string text)
        {
            return text == SSPRQ ? PATTERN.Pattern65535 : (PATTERN)int.Parse(text);
        }
    }
}
