// Stand-in for the framework's editable combo box; ComboboxText is the combo box's text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ML
{
    public class MLComboBox : ComboBox
    {
        public static readonly DependencyProperty ComboboxTextProperty = TextProperty;

        public MLComboBox()
        {
            IsEditable = true;
            DropDownClosed += (s, e) => OnDropDownClosed?.Invoke(this, e);
        }

        public new event EventHandler OnDropDownClosed;

        public event SelectionChangedEventHandler OnSelectionChange;

        public event TextCompositionEventHandler OnTextInputChanged;

        public string ComboboxText
        {
            get { return Text; }
            set { Text = value; }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            OnSelectionChange?.Invoke(this, e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            OnTextInputChanged?.Invoke(this, e);
            base.OnPreviewTextInput(e);
        }
    }
}
