// Stand-in for the framework's image link.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ML
{
    public class MLHyperLink : Button
    {
        public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(string), typeof(MLHyperLink),
            new PropertyMetadata(null, (d, e) => ((MLHyperLink)d).Content = new Image { Source = LoadImage((string)e.NewValue) }));

        public MLHyperLink()
        {
            Click += (s, e) => OnActionTriggered?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler OnActionTriggered;

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set { SetValue(ImagePathProperty, value); }
        }

        internal static ImageSource LoadImage(string path)
        {
            return string.IsNullOrEmpty(path) ? null : new BitmapImage(new Uri(path.Replace('\\', '/'), UriKind.RelativeOrAbsolute));
        }
    }
}
