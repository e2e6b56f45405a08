// Stand-in for the framework's window, the base of the main window and the dialogs.
using System.Windows;

namespace ML
{
    public class MLChromelessWindow : Window
    {
        private bool showMaximiseButton = true;
        private bool showMinimiseButton = true;

        public bool ShowMaximiseButton
        {
            get { return showMaximiseButton; }
            set { showMaximiseButton = value; UpdateResizeMode(); }
        }

        public bool ShowMinimiseButton
        {
            get { return showMinimiseButton; }
            set { showMinimiseButton = value; UpdateResizeMode(); }
        }

        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            MLThemes.MLThemeManager.SetTheme(this, visualStyle);
        }

        private void UpdateResizeMode()
        {
            ResizeMode = !showMinimiseButton ? ResizeMode.NoResize : !showMaximiseButton ? ResizeMode.CanMinimize : ResizeMode.CanResize;
        }
    }
}
