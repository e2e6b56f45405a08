// Stand-in for the framework's popup manager: opens a popup next to an element and closes it.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ML
{
    public class MLPopupManager
    {
        private static readonly MLPopupManager manager = new MLPopupManager();
        private readonly List<MLPopup> popups = new List<MLPopup>();

        public static MLPopupManager getManager()
        {
            return manager;
        }

        public void ShowPopup(MLPopup popup, object target, bool closeOthers = true, bool keepOpen = false)
        {
            if (closeOthers)
                CloseAll(false);
            var element = target as UIElement;
            Window window = element == null ? Application.Current.MainWindow : Window.GetWindow(element);
            switch (popup.PopupAlignment)
            {
                case PopupAlignment.ParentCenter:
                case PopupAlignment.MiddleInCenterOfScreen:
                    popup.PlacementTarget = window;
                    popup.Placement = PlacementMode.Center;
                    break;
                case PopupAlignment.TopCenter:
                    popup.PlacementTarget = element;
                    popup.Placement = PlacementMode.Top;
                    break;
                case PopupAlignment.Right:
                    popup.PlacementTarget = element;
                    popup.Placement = PlacementMode.Right;
                    break;
                case PopupAlignment.Bottom:
                case PopupAlignment.BottomLeftOfAnchorElement:
                    popup.PlacementTarget = element;
                    popup.Placement = PlacementMode.Bottom;
                    break;
                case PopupAlignment.CURSORTOPLHSBOTTOM:
                    popup.Placement = PlacementMode.MousePoint;
                    break;
                default:
                    popup.PlacementTarget = element;
                    popup.Placement = PlacementMode.Center;
                    break;
            }
            if (popup.PopupProperties != null)
            {
                popup.Width = popup.PopupProperties.width;
                popup.Height = popup.PopupProperties.height;
            }
            if (popup.Child != null)
                popup.Child.Opacity = popup.PopupOpacity;
            popup.StaysOpen = popup.IsPinned || keepOpen;
            if (!popups.Contains(popup))
            {
                popups.Add(popup);
                if (window != null)
                    window.Closed += (s, e) =>
                    {
                        if (popup.ClosedOnWindowClose)
                            popup.Close();
                    };
            }
            popup.IsOpen = true;
        }

        public void ClosePopup(MLPopup popup, bool force = false)
        {
            if (force || !popup.IsPinned)
                popup.Close();
        }

        public void CloseAll(bool includePinned)
        {
            foreach (MLPopup popup in popups.ToList())
            {
                if (includePinned || !popup.IsPinned)
                    popup.Close();
            }
        }
    }
}
