using System.Text.RegularExpressions;

namespace DSOGen3.Validations
{
    public static class IPValition
    {
        /// <summary>
        /// Four dot-separated numbers from 0 to 255, e.g. "192.168.1.10".
        /// </summary>
        public static bool ValidIPFormat(string ip)
        {
            return Regex.IsMatch(ip, @"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$");
        }

        /// <summary>
        /// True refuses the typed text: anything but digits and dots, or a fourth dot.
        /// </summary>
        public static bool IsInvalidIPInput(string text, string currentText)
        {
            if (!Regex.IsMatch(text, @"^[\d.]+$"))
                return true;
            return CountStringOccurrences(currentText + text, ".") > 3;
        }

        /// <summary>
        /// Whether the text can be (the start of) an address: at most four groups of up to three
        /// digits, separated by dots.
        /// </summary>
        public static bool ValidIPMask(string text)
        {
            return Regex.IsMatch(text, @"^(\d{1,3}\.){0,3}\d{0,3}$");
        }

        public static int CountStringOccurrences(string text, string pattern)
        {
            int count = 0;
            int i = 0;
            while ((i = text.IndexOf(pattern, i)) != -1)
            {
                i += pattern.Length;
                count++;
            }
            return count;
        }
    }
}
