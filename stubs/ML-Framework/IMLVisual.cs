// Stand-in for the framework's interface of themed views.
using System.Windows;

namespace ML
{
    public interface IMLVisual
    {
        void ChangeVisual(MLThemes.Themes visualStyle);

        void ChangeVisual(DependencyObject obj, string resourcePath);
    }
}
