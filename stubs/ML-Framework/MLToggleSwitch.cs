// Stand-in for the framework's on/off switch with a text.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace ML
{
    public class MLToggleSwitch : ToggleButton
    {
        public event MouseEventHandler OnTextClick;

        public bool ToolTipIsEnabled
        {
            get { return ToolTipService.GetIsEnabled(this); }
            set { ToolTipService.SetIsEnabled(this, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (IsOnText(e.OriginalSource as DependencyObject))
                OnTextClick?.Invoke(this, e);
            base.OnPreviewMouseLeftButtonDown(e);
        }

        private bool IsOnText(DependencyObject source)
        {
            for (DependencyObject d = source; d != null && d != this; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
            {
                if (d is TextBlock)
                    return true;
            }
            return false;
        }
    }
}
