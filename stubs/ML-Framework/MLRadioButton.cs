// Stand-in for the framework's radio button.
using System.Windows;
using System.Windows.Controls;

namespace ML
{
    public class MLRadioButton : RadioButton
    {
        public event RoutedEventHandler RadioButtonChecked;

        public bool RadioButtonIsChecked
        {
            get { return IsChecked == true; }
            set { IsChecked = value; }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            RadioButtonChecked?.Invoke(this, e);
        }
    }
}
