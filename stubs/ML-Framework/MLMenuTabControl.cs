// Stand-in for the framework's tab control.
using System.Windows.Controls;

namespace ML
{
    public class MLMenuTabControl : TabControl
    {
        public event SelectionChangedEventHandler onTabControlSelectionChanged;

        public int SelectedTabIndex
        {
            get { return SelectedIndex; }
            set { SelectedIndex = value; }
        }

        public void AddItem(string header, object content)
        {
            Items.Add(new TabItem { Header = header, Content = new ScrollViewer { Content = content } });
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            onTabControlSelectionChanged?.Invoke(this, e);
        }
    }
}
