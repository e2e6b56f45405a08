// Stand-in for the framework's theme names and theme manager.
using System.Windows;

namespace ML
{
    public static class MLThemes
    {
        public enum Themes
        {
            Dark,
            Light,
            Slate_Gray_Theme
        }

        public static class MLThemeManager
        {
            private static readonly DependencyProperty ThemeProperty =
                DependencyProperty.RegisterAttached("Theme", typeof(Themes), typeof(MLThemeManager));

            public static void SetTheme(DependencyObject element, Themes theme)
            {
                element.SetValue(ThemeProperty, theme);
            }
        }
    }
}
