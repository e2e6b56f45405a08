// Stand-in for the framework's label.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ML
{
    public class MLLabel : Label
    {
        public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(string), typeof(MLLabel),
            new PropertyMetadata(null, (d, e) => d.SetCurrentValue(ContentProperty, e.NewValue)));

        public static readonly DependencyProperty LabelFontSizeProperty = FontSizeProperty;

        public string LabelContent
        {
            get { return (string)GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        public double LabelFontSize
        {
            get { return FontSize; }
            set { FontSize = value; }
        }

        public Brush LabelForeground
        {
            get { return Foreground; }
            set { Foreground = value; }
        }
    }
}
