// Stand-in for the framework's visual tree helpers.
using System.Windows;
using System.Windows.Media;

namespace ML
{
    public static class Helpers
    {
        public static T FindChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match && (child as FrameworkElement)?.Name == name)
                    return match;
                T found = FindChildByName<T>(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
