// Stand-in for the framework's property grid.
using Syncfusion.Windows.PropertyGrid;

namespace ML
{
    public class MLPropertyGrid : PropertyGrid
    {
        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            MLThemes.MLThemeManager.SetTheme(this, visualStyle);
        }
    }
}
