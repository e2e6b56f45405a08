/*
 * Styles one step by comparing the bound state number with the step number in the converter
 * parameter. The same three-way comparison picks a path-markup string for Geometry targets and a
 * brush or colour string for Brush targets. Any other target type gets a size of 10 or 7.
 * Converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace DSOGen3.SParameters.Converters
{
    public class StepShapeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter arrives as text from markup and is parsed first; the value must be a
            // boxed int or the unbox throws.
            int paramInt = int.Parse(parameter.ToString());
            int stateint = (int)value;
            if (targetType == typeof(System.Windows.Media.Geometry))
            {
                if ((stateint) == (paramInt))
                    return "M15,20 L33,35 L15,50 L15,42 L24,35 L15,28 L15,20 L33,35";

                // Example: state 5 with parameter "3" lands here, while state 2 with parameter "3"
                // falls to the else branch.
                if ((stateint) > (paramInt))
                    return "M13.513,18.1102 L25.4899,29.248 L24.7878,29.2689 L52.1009,0.654766 L51.8689,0.635099 L61.3418,9.50912 L61.3638,9.09167 L24.879,47.797 L25.3321,47.8087L5.10238,27.7051 L5.08434,28.1013 L14.1112,18.1406";
                else
                    return "M17.1607 9.31102C17.1607 13.9816 13.4257 17.7565 8.83219 17.7565C4.23864 17.7565 0.503632 13.9816 0.503632 9.31102C0.503632 4.64048 4.23864 0.865524 8.83219 0.865524C13.4257 0.865524 17.1607 4.64048 17.1607 9.31102Z";
            }
            if (targetType == typeof(System.Windows.Media.Brush))
            {
                if ((stateint) == (paramInt))
                    return System.Windows.Media.Brushes.White;
                if ((stateint) > (paramInt))
                    return "#35d572";
                else
                    return "Gray";
            }

            // Reached only when the target is neither Geometry nor Brush; the matching step gets
            // 10 and all others get 7.
            if ((stateint) == (paramInt))
                return 10;
            else
                return 7;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
