// Stand-in for the framework's check box.
using System;
using System.Windows;
using System.Windows.Controls;

namespace ML
{
    public class MLCheckBox : CheckBox
    {
        public event RoutedEventHandler OnCheck;

        public event RoutedEventHandler OnUnCheck;

        public event Action<bool> OnCheckChanged;

        public new bool IsChecked
        {
            get { return base.IsChecked == true; }
            set { base.IsChecked = value; }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            OnCheck?.Invoke(this, e);
            OnCheckChanged?.Invoke(true);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            OnUnCheck?.Invoke(this, e);
            OnCheckChanged?.Invoke(false);
        }
    }
}
