/*
 * Hosts the ConfigSettings child control and exposes it to its parent. IP, LineRate and
 * PatternLength read and write that child directly. The child's clock-input, line-rate,
 * clock-frequency, mode and channel-selection events are raised again as this panel's own events,
 * alongside the split-graph button's event. The panel keeps no copy of these values, so they are
 * only usable once InitializeComponent has created ConfigSettings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for DevicePropertiesPanel.xaml
    /// </summary>
    /// 
    public partial class DevicePropertiesPanel : UserControl
    {

        /// <summary>
        /// Reads and writes FrameworkElement.Name, so the ID is the same string that XAML name
        /// lookups use.
        /// </summary>
        public string ID
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        public string Title
        {
            get
            {
                return "Graph Control";
            }
        }

        //Can be an empty string to indicate that no tooltip.
        public string Tooltip
        {
            get
            {
                return "";
            }
        }

        //Can be an empty string to indicate that there is nothing yet.
        public string URL
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Fixed values: the panel reports every time that it may close and that it has changes.
        /// </summary>
        public bool CanClose
        {
            get
            {
                return true;
            }
        }

        public bool HasChanged
        {
            get
            {
                return true;
            }
        }
        public string IP
        {
            get { return this.ConfigSettings.IP; }
            set { this.ConfigSettings.IP = value; }
        }

        public double LineRate
        {
            get { return this.ConfigSettings.LineRate; }
            set { this.ConfigSettings.LineRate = value; }
        }

        /// <summary>
        /// Typed as object because it passes the combo box's selected item through unchanged, so
        /// its type is whatever cmbPattern holds.
        /// </summary>
        public object PatternLength
        {
            get { return this.ConfigSettings.cmbPattern.SelectedItem; }
            set { this.ConfigSettings.cmbPattern.SelectedItem = value; }
        }

        public bool IsSciGraphRendering = false;

        public DevicePropertiesPanel()
        {
            InitializeComponent();
            // Makes bindings in the panel's XAML that have no explicit source resolve against this
            // panel's properties.
            this.DataContext = this;
        }

        public event EventHandler OnChannelSelectionClick;
        public event EventHandler OnEyeModeClick;
        public event RoutedEventHandler OnClkInputClick;
        public event MouseButtonEventHandler OnLineratePreviewMouseUp;
        public event MouseButtonEventHandler OnClockFrequencyPreviewMouseUp;

        private void ConfigSettings_OnClkInputClick(object sender, RoutedEventArgs e)
        {
            OnClkInputClick?.Invoke(sender, e);
        }

        /// <summary>
        /// After relaying, the mouse-up is marked handled so it stops routing to elements further
        /// up the tree; the clock-frequency handler below does the same.
        /// </summary>
        private void ConfigSettings_OnLineratePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            OnLineratePreviewMouseUp?.Invoke(sender, e);
            e.Handled = true;
        }

        private void ConfigSettings_OnClockFrequencyPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            OnClockFrequencyPreviewMouseUp?.Invoke(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// The child's mode change is passed on as OnEyeModeClick with the original sender and
        /// arguments.
        /// </summary>
        private void ConfigSettings_OnModeChanged(object sender, EventArgs e)
        {
            OnEyeModeClick?.Invoke(sender, e);
        }

        #region SplitGraph Event

        public delegate void OnSplitGraphClickEventHandler();
        public event OnSplitGraphClickEventHandler OnSplitGraphClick;

        private void btnSplitGraph_OnClick(object sender, RoutedEventArgs e)
        {
            OnSplitGraphClick?.Invoke();
        }

        #endregion

        private void ConfigSettings_OnChannelSelectionChanged(object sender, EventArgs e)
        {
            OnChannelSelectionClick?.Invoke(sender, e);
        }

        public ConfigSettings Config
        {
            get { return ConfigSettings; }
        }
    }
}
