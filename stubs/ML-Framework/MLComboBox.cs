// Stand-in for the framework's editable combo box; ComboboxText is the combo box's text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ML
{
    public class MLComboBox : ComboBox
    {
        public static readonly DependencyProperty ComboboxTextProperty = DependencyProperty.Register("ComboboxText", typeof(string), typeof(MLComboBox),
            new PropertyMetadata("", (d, e) => d.SetCurrentValue(TextProperty, e.NewValue)));

        // The selection binds one way unless a binding asks for TwoWay: a pick reaches the source only when the program writes it.
        public static new readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(MLComboBox),
            new PropertyMetadata(null, (d, e) => d.SetCurrentValue(Selector.SelectedItemProperty, e.NewValue)));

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
            get { return (string)GetValue(ComboboxTextProperty); }
            set { SetValue(ComboboxTextProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == TextProperty)
                SetCurrentValue(ComboboxTextProperty, Text);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SetCurrentValue(SelectedItemProperty, base.SelectedItem);
            OnSelectionChange?.Invoke(this, e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            OnTextInputChanged?.Invoke(this, e);
            base.OnPreviewTextInput(e);
        }
    }
}
