// Stand-in for Syncfusion's skin manager and skin storage: they keep the theme or style given to an element.
using System.Windows;

namespace Syncfusion.SfSkinManager
{
    public class Theme
    {
        public Theme()
        {
        }

        public Theme(string themeName)
        {
            ThemeName = themeName;
        }

        public string ThemeName { get; set; }
    }

    public static class SfSkinManager
    {
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(SfSkinManager), new PropertyMetadata(null));

        public static void SetTheme(DependencyObject element, Theme value)
        {
            // Only stores the value; the library's SfSkinManager also applies the named theme's
            // styles to the element.
            element.SetValue(ThemeProperty, value);
        }
    }
}

namespace Syncfusion.Windows.Shared
{
    public static class SkinStorage
    {
        public static readonly DependencyProperty VisualStyleProperty =
            DependencyProperty.RegisterAttached("VisualStyle", typeof(string), typeof(SkinStorage), new PropertyMetadata(null));

        public static void SetVisualStyle(DependencyObject element, string value)
        {
            element.SetValue(VisualStyleProperty, value);
        }
    }
}
