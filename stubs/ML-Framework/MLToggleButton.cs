// Stand-in for the framework's image toggle button.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ML
{
    public class MLToggleButton : ToggleButton
    {
        public static readonly DependencyProperty ToggleEnabledImageProperty = RegisterImage("ToggleEnabledImage");
        public static readonly DependencyProperty ToggleDisabledImageProperty = RegisterImage("ToggleDisabledImage");
        public static readonly DependencyProperty ToggleHoverImageProperty = RegisterImage("ToggleHoverImage");

        private readonly Image icon = new Image();

        public MLToggleButton()
        {
            Content = icon;
            NameScope.SetNameScope(this, new NameScope());
            RegisterName("toggleButtonIcon", icon);
        }

        public event Action<object, bool> OnToggleButtonChanged;

        public string ToggleEnabledImage
        {
            get { return (string)GetValue(ToggleEnabledImageProperty); }
            set { SetValue(ToggleEnabledImageProperty, value); }
        }

        public string ToggleDisabledImage
        {
            get { return (string)GetValue(ToggleDisabledImageProperty); }
            set { SetValue(ToggleDisabledImageProperty, value); }
        }

        public string ToggleHoverImage
        {
            get { return (string)GetValue(ToggleHoverImageProperty); }
            set { SetValue(ToggleHoverImageProperty, value); }
        }

        public bool ToggleButtonIsChecked
        {
            get { return IsChecked == true; }
            set { IsChecked = value; }
        }

        // When false, the next change of state is not forwarded to OnToggleButtonChanged.
        public bool ForwardClickEvent { get; set; } = true;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            Toggled(true);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            Toggled(false);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateImage();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateImage();
        }

        private static DependencyProperty RegisterImage(string name)
        {
            return DependencyProperty.Register(name, typeof(string), typeof(MLToggleButton),
                new PropertyMetadata(null, (d, e) => ((MLToggleButton)d).UpdateImage()));
        }

        private void Toggled(bool isChecked)
        {
            UpdateImage();
            if (ForwardClickEvent)
                OnToggleButtonChanged?.Invoke(this, isChecked);
            ForwardClickEvent = true;
        }

        private void UpdateImage()
        {
            icon.Source = MLHyperLink.LoadImage(IsMouseOver ? ToggleHoverImage : IsChecked == true ? ToggleEnabledImage : ToggleDisabledImage);
        }
    }
}
