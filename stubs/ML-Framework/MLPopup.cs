// Stand-in for the framework's floating popup.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ML
{
    public class MLPopup : Popup
    {
        public MLPopup()
        {
            // Content that sets no DataContext of its own sees the popup that hosts it.
            DataContext = this;
            AllowsTransparency = true;
            Closed += (s, e) => PopupClosed?.Invoke(this);
        }

        public event Action<object> PopupClosed;

        public PopupAlignment PopupAlignment { get; set; }

        public PopupProperties PopupProperties { get; set; }

        public UIElement PopupContent
        {
            get { return Child; }
            set { Child = value; }
        }

        public double PopupOpacity { get; set; } = 1;

        public bool IsPinned { get; set; }

        public bool IsPinnable { get; set; }

        public bool IsMovable { get; set; }

        public bool ConsiderOffset { get; set; }

        public bool ClosedOnWindowClose { get; set; } = true;

        public void Close()
        {
            IsOpen = false;
        }

        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            MLThemes.MLThemeManager.SetTheme(this, visualStyle);
        }
    }

    public enum PopupAlignment
    {
        Center,
        ParentCenter,
        MiddleInCenterOfScreen,
        TopCenter,
        Right,
        Bottom,
        BottomLeftOfAnchorElement,
        CURSORTOPLHSBOTTOM
    }

    public class PopupProperties
    {
        public double width { get; set; }

        public double height { get; set; }
    }
}
