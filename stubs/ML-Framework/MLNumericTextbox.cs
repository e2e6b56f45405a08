// Stand-in for the framework's numeric up/down box; the Up and Down keys step the value.
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ML
{
    public class MLNumericTextbox : TextBox
    {
        public static readonly DependencyProperty ConcreteValueProperty = DependencyProperty.Register("ConcreteValue", typeof(double), typeof(MLNumericTextbox),
            new PropertyMetadata(0.0, OnConcreteValueChanged));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(MLNumericTextbox),
            new PropertyMetadata(double.MaxValue));

        private double value;
        private bool fromConcreteValue;
        private bool fromText;

        public MLNumericTextbox()
        {
            Text = "0";
        }

        public event Action<object, double> OnValueChanged;

        public event Action<object, double> OnArrowUpClicked;

        public event Action<object, double> OnArrowDownClicked;

        public double Value
        {
            get { return value; }
            set
            {
                if (this.value == value)
                    return;
                this.value = value;
                if (!fromText)
                    Text = value.ToString();
                SetCurrentValue(ConcreteValueProperty, value);
                if (!fromConcreteValue)
                    OnValueChanged?.Invoke(this, value);
            }
        }

        public double ConcreteValue
        {
            get { return (double)GetValue(ConcreteValueProperty); }
            set { SetValue(ConcreteValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double MinValue { get; set; }

        public double TickFrequency { get; set; } = 1;

        public void ShowToolTip(string text, int milliseconds)
        {
            var toolTip = new ToolTip { Content = text, PlacementTarget = this, IsOpen = true };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                toolTip.IsOpen = false;
            };
            timer.Start();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (double.TryParse(Text, out double parsed))
            {
                fromText = true;
                Value = parsed;
                fromText = false;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !Regex.IsMatch(e.Text, @"^[0-9.\-]+$");
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                Value = Math.Min(Value + TickFrequency, MaxValue);
                OnArrowUpClicked?.Invoke(this, Value);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Value = Math.Max(Value - TickFrequency, MinValue);
                OnArrowDownClicked?.Invoke(this, Value);
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private static void OnConcreteValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (MLNumericTextbox)d;
            box.fromConcreteValue = true;
            box.Value = (double)e.NewValue;
            box.fromConcreteValue = false;
        }
    }
}
