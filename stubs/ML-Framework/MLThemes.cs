// Stand-in for the framework's theme names and theme manager.
using System.Linq;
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

            // The element keeps the theme, and every view in the logical tree under it restyles itself for it.
            public static void SetTheme(DependencyObject element, Themes theme)
            {
                element.SetValue(ThemeProperty, theme);
                ChangeVisuals(element, theme);
            }

            private static void ChangeVisuals(DependencyObject element, Themes theme)
            {
                foreach (DependencyObject child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().ToList())
                {
                    (child as IMLVisual)?.ChangeVisual(theme);
                    ChangeVisuals(child, theme);
                }
            }
        }
    }
}
