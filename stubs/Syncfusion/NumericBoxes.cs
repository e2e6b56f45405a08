// Stand-in for Syncfusion's numeric text boxes (DoubleTextBox, UpDown).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.Windows.Shared
{
    // The text shows Value with NumberDecimalDigits; typed text that parses sets Value; Up/Down and the wheel step by ScrollInterval.
    public class DoubleTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(DoubleTextBox),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        private bool fromText;

        public DoubleTextBox()
        {
            ShowValue();
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinValue { get; set; } = double.MinValue;

        public double MaxValue { get; set; } = double.MaxValue;

        public int NumberDecimalDigits { get; set; } = 2;

        public double ScrollInterval { get; set; } = 1;

        public bool IsScrollingOnCircle { get; set; }

        public bool TextSelectionOnFocus { get; set; } = true;

        public bool UseNullOption { get; set; }

        public double? NullValue { get; set; }

        public bool ShowSpinButton { get; set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (fromText)
            {
                return;
            }
            fromText = true;
            if (Text.Length == 0 && UseNullOption)
            {
                Value = NullValue;
            }
            else if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double parsed))
            {
                Value = parsed;
            }
            fromText = false;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            ShowValue();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (TextSelectionOnFocus)
            {
                SelectAll();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Step(e.Key == Key.Up ? ScrollInterval : -ScrollInterval);
                e.Handled = true;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsKeyboardFocusWithin)
            {
                Step(e.Delta > 0 ? ScrollInterval : -ScrollInterval);
                e.Handled = true;
            }
        }

        private void Step(double delta)
        {
            double next = (Value ?? 0) + delta;
            if (IsScrollingOnCircle && next > MaxValue)
            {
                next = MinValue;
            }
            else if (IsScrollingOnCircle && next < MinValue)
            {
                next = MaxValue;
            }
            Value = next;
        }

        private void ShowValue()
        {
            fromText = true;
            Text = Value.HasValue ? Value.Value.ToString("F" + NumberDecimalDigits, CultureInfo.CurrentCulture) : string.Empty;
            fromText = false;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DoubleTextBox box = (DoubleTextBox)d;
            if (!box.fromText)
            {
                box.ShowValue();
            }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            DoubleTextBox box = (DoubleTextBox)d;
            return value == null ? null : (object)Math.Min(box.MaxValue, Math.Max(box.MinValue, (double)value));
        }
    }

    /// <summary>
    /// Unlike Syncfusion's UpDown, which draws its own up and down buttons, this stub adds nothing
    /// to DoubleTextBox, so it steps only by arrow keys and the mouse wheel.
    /// </summary>
    public class UpDown : DoubleTextBox
    {
    }
}
