// Stand-in for the framework's button.
using System;
using System.Windows;
using System.Windows.Controls;

namespace ML
{
    public class MLButton : Button
    {
        private bool selected;

        public MLButton()
        {
            Click += (s, e) => OnClick?.Invoke(this, e);
        }

        public new event RoutedEventHandler OnClick;

        public event Action<object, bool> OnButtonSelectionChanged;

        public bool Selected
        {
            get { return selected; }
            set
            {
                if (selected == value)
                    return;
                selected = value;
                OnButtonSelectionChanged?.Invoke(this, value);
            }
        }

        public object ButtonContent => Content;

        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            MLThemes.MLThemeManager.SetTheme(this, visualStyle);
        }
    }
}
