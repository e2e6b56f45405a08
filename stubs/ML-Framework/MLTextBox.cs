// Stand-in for the framework's text box with an optional label and input validation.
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace ML
{
    public class MLTextBox : TextBox
    {
        public enum Validation
        {
            Decimal,
            UI16,
            UI32,
            USE_VALIDATION_RANGE
        }

        public static readonly DependencyProperty TextBoxContentProperty = DependencyProperty.Register("TextBoxContent", typeof(string), typeof(MLTextBox),
            new PropertyMetadata("", (d, e) => d.SetCurrentValue(TextProperty, e.NewValue)));

        public static readonly DependencyProperty TextBoxReadOnlyProperty = IsReadOnlyProperty;

        public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(object), typeof(MLTextBox),
            new PropertyMetadata(null, (d, e) => ((MLTextBox)d).Template = LabeledTemplate));

        // Shows LabelContent to the left of the text area.
        private static readonly ControlTemplate LabeledTemplate = (ControlTemplate)XamlReader.Parse(
            "<ControlTemplate TargetType='TextBox' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>" +
            "<DockPanel><Label DockPanel.Dock='Left' Content='{Binding LabelContent, RelativeSource={RelativeSource TemplatedParent}}'/>" +
            "<Border BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' Background='{TemplateBinding Background}'>" +
            "<ScrollViewer x:Name='PART_ContentHost'/></Border></DockPanel></ControlTemplate>");

        public event TextChangedEventHandler OnTextChange;

        public string TextBoxContent
        {
            get { return (string)GetValue(TextBoxContentProperty); }
            set { SetValue(TextBoxContentProperty, value); }
        }

        public bool TextBoxReadOnly
        {
            get { return IsReadOnly; }
            set { IsReadOnly = value; }
        }

        public object LabelContent
        {
            get { return GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        public Validation? ValidationType { get; set; }

        public bool AllowNegative { get; set; }

        public bool IsPropertyGridEditor { get; set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            SetCurrentValue(TextBoxContentProperty, Text);
            OnTextChange?.Invoke(this, e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (ValidationType != null)
            {
                string text = Text.Substring(0, SelectionStart) + e.Text + Text.Substring(SelectionStart + SelectionLength);
                string sign = AllowNegative ? "-?" : "";
                switch (ValidationType)
                {
                    case Validation.Decimal:
                        e.Handled = !Regex.IsMatch(text, "^" + sign + @"\d*\.?\d*$");
                        break;
                    case Validation.UI16:
                        e.Handled = !ushort.TryParse(text, out _);
                        break;
                    case Validation.UI32:
                        e.Handled = !uint.TryParse(text, out _);
                        break;
                    default:
                        e.Handled = !Regex.IsMatch(text, "^" + sign + @"\d*$");
                        break;
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
