// Stand-in for the framework's visual tree helpers.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ML
{
    public static class Helpers
    {
        public static T FindChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            List<DependencyObject> children = new List<DependencyObject>();
            if (parent is Visual)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                    children.Add(VisualTreeHelper.GetChild(parent, i));
            }
            // Logical children not yet in a visual tree (content of a control whose template was never applied).
            foreach (object logical in LogicalTreeHelper.GetChildren(parent))
            {
                if (logical is DependencyObject d && !(d is Visual && VisualTreeHelper.GetParent(d) != null))
                    children.Add(d);
            }
            foreach (DependencyObject child in children)
            {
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
