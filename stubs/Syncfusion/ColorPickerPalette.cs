// Stand-in for Syncfusion's color picker palette: a drop-down of the named colors.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Syncfusion.Windows.Tools.Controls
{
    public class ColorPickerPalette : ComboBox
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(ColorPickerPalette),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChanged));

        public ColorPickerPalette()
        {
            // Only the named colors are offered here. Syncfusion's palette also has theme and
            // standard color groups and a dialog for more colors.
            ItemsSource = typeof(Colors).GetProperties().Select(p => (Color)p.GetValue(null)).Distinct().ToList();
            FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(WidthProperty, 40.0);
            swatch.SetValue(HeightProperty, 14.0);
            swatch.SetBinding(Shape.FillProperty, new System.Windows.Data.Binding { Converter = new ColorToBrush() });
            ItemTemplate = new DataTemplate { VisualTree = swatch };
            SelectionChanged += (s, e) =>
            {
                if (SelectedItem is Color color)
                {
                    SetCurrentValue(ColorProperty, color);
                }
            };
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPickerPalette palette = (ColorPickerPalette)d;
            if (!palette.Items.Contains(e.NewValue))
            {
                ((System.Collections.Generic.List<Color>)palette.ItemsSource).Add((Color)e.NewValue);
                palette.Items.Refresh();
            }
            palette.SelectedItem = e.NewValue;
        }

        private class ColorToBrush : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return new SolidColorBrush((Color)value);
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return ((SolidColorBrush)value).Color;
            }
        }
    }
}
