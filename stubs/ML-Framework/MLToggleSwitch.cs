// Stand-in for the framework's on/off switch with a text.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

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
            OnTextClick?.Invoke(this, e);
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}
