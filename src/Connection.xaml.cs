/*
 * A connection screen that takes an IP address or a simulation file, connects App.Context, and
 * then configures the device. The connect button runs Connect, which shows a loading panel and
 * connects to a simulation file or a validated IP. It then calls PrepareConfiguration, which
 * configures the device and raises OnConnectionInitialized. The toggle button switches between
 * live and file simulation by setting App.Context.Controls flags that Connect reads. The settings
 * dialogs end in Wnd_OnOkClick or OnOk_DeviceClick, which run the same configuration steps. A
 * popup bound to App.Context.IpAddressHistory fills the IP box, and the key and paste handlers
 * filter its text through IPValition.
 */
using ML;
using DSOGen3.UserControls;
using DSOGen3.Validations;
using MLFrameWork;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.ExceptionServices;
using DSOGraphManager;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for Connection.xaml
    /// </summary>
    public partial class Connection : UserControl
    {
        /// <summary>
        /// Dependency property behind FilterMode, with Modes.None as its default.
        /// </summary>
        public static readonly DependencyProperty FilterModeProperty =
        DependencyProperty.Register("FilterMode", typeof(Modes), typeof(Connection), new PropertyMetadata(Modes.None));

        public Modes FilterMode
        {
            // Reads through a synchronous Dispatcher.Invoke so callers on other threads can use
            // it. The Modes.Eye start value is overwritten before it is returned. The setter does
            // not marshal, so it must be called on the UI thread.
            get
            {
                Modes mode = Modes.Eye;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    mode = (Modes)GetValue(FilterModeProperty);
                }));
                return mode;
            }
            set { SetValue(FilterModeProperty, value); }
        }

        public delegate void OnConnectionInitializedHandler();
        /// <summary>
        /// Raised by PrepareConfiguration after App.Context.ConfigureDevice, both after a
        /// connection and after a settings dialog's OK.
        /// </summary>
        public event OnConnectionInitializedHandler OnConnectionInitialized;
        private Popup ppIpList;
        /// <summary>
        /// Set by txtIP_KeyDown and cleared by txtIP_KeyUp, so it is true while a key is held down.
        /// </summary>
        private bool isKeyRepeating = false;

        public Connection()
        {
            InitializeComponent();

            btnTheme.ToggleEnabledImage = App.Context.Controls.ImagePrefixInversed + "Light_Mode_Toggle2.png";
            btnTheme.ToggleDisabledImage = App.Context.Controls.ImagePrefix + "Dark_Mode_Toggle.png";

            // The history popup is built in code and anchored below txtIP. It closes on an outside
            // click. A NaN height lets it size to its items, up to 250.
            ppIpList = new Popup();
            ppIpList.Name = "cppIpList";
            ppIpList.PlacementTarget = txtIP;
            ppIpList.Placement = PlacementMode.Bottom;
            ppIpList.StaysOpen = false;
            ppIpList.Width = 200;
            ppIpList.MaxHeight = 250;
            ppIpList.Height = double.NaN;
            ppIpList.Child = new ListBox()
            {
                Margin = new Thickness(0)
            };
            ListBox ipList = ppIpList.Child as ListBox;
            // The list is bound to App.Context.IpAddressHistory, so it shows whatever that
            // collection holds when the popup opens.
            ipList.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding()
            {
                Source = App.Context,
                Path = new PropertyPath("IpAddressHistory")
            });
            ipList.PreviewMouseUp += IpList_PreviewMouseUp;
        }

        private void IpList_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click that leaves nothing selected (index -1) is ignored, so the IP box and popup
            // stay as they are.
            if ((sender as ListBox).SelectedIndex == -1)
                return;
            txtIP.SetIp((sender as ListBox).SelectedItem as string);
            ppIpList.IsOpen = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            txtIP.Focus();
        }

        /// <summary>
        /// Errors from Connect are caught here because this is an async void handler. A
        /// FileNotLoadedException shuts the application down once the message box returns OK. Any
        /// other error is only shown.
        /// </summary>
        private async void btnConnect_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                await Connect(txtIP.GetIp());
            }
            catch (Fenlato.DSO.DotNet.SystemFramework.FileNotLoadedException ex)
            {
                if (MLMsgBox.Show("Fatal Error",
                    ex.Message + ". Quiting...") == MessageBoxResult.OK)
                    Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                MLMsgBox.Show("DSO", ex.Message, MessageBoxButton.OK);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        async System.Threading.Tasks.Task Connect(string IP)
        {
            // Invoke waits until the panel is shown at Background priority. The text colour
            // follows the current theme.
            this.Dispatcher.Invoke(new Action(() =>
           {
               LoadingPanel.LoadingText = string.Empty;
               LoadingPanelProperties loaderProperties = new LoadingPanelProperties
               {
                   BitmapWidth = 110,
                   BitmapHeight = 90,
                   BackgroundOpacity = 0.5,
                   BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF393735")),
                   TextBrush = App.Context.UserSettings.Theme == MLThemes.Themes.Light ? Brushes.Black : Brushes.White,
                   TextSize = 20
               };
               LoadingPanel.ShowLoadingPanel(ConGrd, loaderProperties);
           }), System.Windows.Threading.DispatcherPriority.Background);
            // In simulation mode a connection is tried only when file simulation is on and both
            // the file name and path are set. Otherwise no connection is made, but
            // PrepareConfiguration still runs.
            if (App.Context.Controls.IsInitiallySimulating)
            {
                if (App.Context.Controls.IsSimulatingFromFile && !string.IsNullOrEmpty(ConnectionContext.SimulationFilePath) && !string.IsNullOrEmpty(ConnectionContext.SimulationFileName))
                {

                    try
                    {
                        await App.Context.Connect(ConnectionContext.SimulationFileName, ConnectionContext.SimulationFilePath);
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            LoadingPanel.HideLoadingPanel(ConGrd);
                        }));
                        // The loading panel is hidden before the rethrow. The new Exception
                        // carries only the message, so callers see a plain Exception.
                        throw new Exception(ex.Message);
                    }
                }
            }
            else
            {
                try
                {
                    // The IP format is checked before any connection is attempted. A bad address
                    // goes through the same hide-and-rethrow path as a failed connection.
                    if (!IPValition.ValidIPFormat(IP))
                        throw new Exception("Invalid IP Address!");
                    await App.Context.Connect(IP, 7, App.Context.Controls.IsInitiallySimulating);
                }
                catch (Exception ex)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        LoadingPanel.HideLoadingPanel(ConGrd);
                    }));
                    throw new Exception(ex.Message);
                }
            }
            // Runs only when no exception was rethrown above, so a failed connection never
            // configures the device.
            PrepareConfiguration();
            // With the phase shifter on a live device, the sampling frequency is set to the input
            // frequency after ConfigureDevice has run.
            if (!App.Context.Controls.IsInitiallySimulating &&
                 App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                App.Context.DSODevice.ConfigurationData.SamplingFrequency = (float)App.Context.DSODevice.ConfigurationData.InputFrequency;
        }
        /// <summary>
        /// Configures the device first, then notifies listeners. Connect and both dialog OK
        /// handlers share this order.
        /// </summary>
        private void PrepareConfiguration()
        {
            App.Context.ConfigureDevice();
            OnConnectionInitialized?.Invoke();
        }

        private void txtIP_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var control = sender as MLTextBox;
            // Marks the keystroke handled, so it is dropped, when IPValition judges the text
            // invalid against the current box content.
            e.Handled = IPValition.IsInvalidIPInput(e.Text, control.TextBoxContent);
        }
        private void OnOk_DeviceClick(object sender, RoutedEventArgs e)
        {
            var wnd = sender as DeviceSettings;
            // OK is refused until a pattern is chosen. The sender is expected to be the
            // DeviceSettings window that raised the event.
            if (wnd.cmbPattern.SelectedItem == null)
            {
                MLMsgBox.Show("DSO", "Please select a Patten");
                return;
            }
            if (wnd != null)
            {
                // Configures, closes the dialog, adjusts the sampling frequency for the phase
                // shifter, and then calls DSODevice.Configure with the final values.
                PrepareConfiguration();
                wnd.Close();
                if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                    App.Context.DSODevice.ConfigurationData.SamplingFrequency = (float)App.Context.DSODevice.ConfigurationData.InputFrequency;
                App.Context.DSODevice.Configure();
            }
        }
        private void ONOK_SimulationClick(object sender, RoutedEventArgs e)
        {

        }
        private async void Wnd_OnOkClick(object sender, RoutedEventArgs e)
        {

            // Shared by the ConnectionSettings and SimulationSettings windows, so the sender is
            // dynamic. Both must expose cmbPattern and Close.
            dynamic wnd = sender;
            if (wnd.cmbPattern.SelectedItem == null)
            {
                MLMsgBox.Show("DSO", "Please select a Pattern");
                return;
            }
            if (wnd != null)
            {
                if (App.Context.Controls.IsInitiallySimulating)
                {
                    // The connection is awaited, so Close and Configure run on the connected
                    // device; a failure is shown as btnConnect_OnClick shows it.
                    try
                    {
                        await Connect(txtIP.GetIp());
                    }
                    catch (Fenlato.DSO.DotNet.SystemFramework.FileNotLoadedException ex)
                    {
                        if (MLMsgBox.Show("Fatal Error",
                            ex.Message + ". Quiting...") == MessageBoxResult.OK)
                            Application.Current.Shutdown();
                    }
                    catch (Exception ex)
                    {
                        MLMsgBox.Show("DSO", ex.Message, MessageBoxButton.OK);
                    }
                    // Runs even after a failed connection has been reported above.
                    wnd.Close();
                    App.Context.DSODevice.Configure();
                    return;
                }
                // In live mode the dialog only reconfigures the device and does not connect.
                PrepareConfiguration();
                wnd.Close();
                if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                    App.Context.DSODevice.ConfigurationData.SamplingFrequency = (float)App.Context.DSODevice.ConfigurationData.InputFrequency;
                App.Context.DSODevice.Configure();
            }
        }

        private void tbtn_Checked(object sender, RoutedEventArgs e)
        {
            // Checked means live mode. Both simulation flags are cleared, and the pattern and mode
            // controls in the device properties panel are enabled again.
            App.Context.Controls.IsInitiallySimulating = false;
            App.Context.Controls.IsSimulatingFromFile = false;
            MainController.GetManager().DevicePropertiesPanelObj.ConfigSettings.cmbPattern.IsEnabled = true;
            MainController.GetManager().DevicePropertiesPanelObj.ConfigSettings.hlkMode.IsEnabled = true;
            // The null check covers a call made before these named elements are set.
            if (btnConnect != null && txtIP != null && lblIP != null)
            {
                btnConnect.IsEnabled = txtIP.IsEnabled = lblIP.IsEnabled = true;
                btnConnect.Opacity = txtIP.Opacity = lblIP.Opacity = 1.0;
            }
        }

        private void tbtn_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecked means simulation from a file. The old file name is cleared before a new
            // file is chosen.
            txtbxSimulationFileName.TextBoxContent = string.Empty;
            App.Context.Controls.IsInitiallySimulating = true;
            App.Context.Controls.IsSimulatingFromFile = true;
            OpenSimulationSettingsDialog();
        }
        private void tbtn_OnTextClick(object sender, MouseEventArgs e)
        {
            // The toggle's text opens the connection settings only in simulation mode. In live
            // mode the click is marked handled.
            if (!tbtn.IsChecked.Value)
                OpenConnectionSettingsDialog();
            else
                e.Handled = true;
        }

        private void txtIP_KeyUp(object sender, KeyEventArgs e)
        {
            isKeyRepeating = false;
        }
        private void txtIP_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the first KeyDown of a held key sets the flag; repeats return early.
            if (isKeyRepeating)
            {
                return;
            }

            isKeyRepeating = true;
        }
        void txtIP_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            var control = sender as MLTextBox;
            string previousText = control.TextBoxContent;
            // If the selection holds at least three dots, or equals the whole content, the content
            // is cleared first so a pasted address replaces it.
            if ((!string.IsNullOrEmpty(control.SelectedText) &&
                IPValition.CountStringOccurrences(control.SelectedText, ".") >= 3) || control.SelectedText.Equals(previousText))
            {
                control.TextBoxContent = string.Empty;
            }
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // The pasted string, the trimmed content and the selection are checked together
                // with ValidIPMask. A valid result lets the paste go ahead. Otherwise the old text
                // is restored and the paste is cancelled, as is any paste without string data.
                if (IPValition.ValidIPMask((string)e.DataObject.GetData(typeof(string)) + control.TextBoxContent.Trim() + control.SelectedText))
                    return;
                else
                    control.TextBoxContent = previousText;
            }
            e.CancelCommand();
        }
        private void OpenConnectionSettingsDialog()
        {
            // A modal dialog whose OK is handled by Wnd_OnOkClick.
            ConnectionSettings wnd = new ConnectionSettings();
            wnd.ChangeVisual(App.Context.UserSettings.Theme);
            wnd.Owner = Application.Current.MainWindow;
            wnd.OnOkClick += Wnd_OnOkClick;
            wnd.ShowDialog();
        }
        private void OpenSimulationSettingsDialog()
        {
            SimulationSettings wnd = new SimulationSettings();

            wnd.ChangeVisual(App.Context.UserSettings.Theme);
            wnd.Owner = Application.Current.MainWindow;
            wnd.OnOkClick += Wnd_OnOkClick;
            // Cancelling the file choice sets the toggle back to checked, which runs tbtn_Checked
            // and returns to live mode.
            if (wnd.ReadSimulationFile() == System.Windows.Forms.DialogResult.Cancel)
            {
                tbtn.IsChecked = true;
                return;
            }
            // Shows the file name now held in ConnectionContext.
            txtbxSimulationFileName.TextBoxContent = ConnectionContext.SimulationFileName;
        }
        public void OpenDeviceSettings()
        {
            // A modal dialog whose OK is handled by OnOk_DeviceClick.
            DeviceSettings wnd = new DeviceSettings();
            wnd.ChangeVisual(App.Context.UserSettings.Theme);
            wnd.Owner = Application.Current.MainWindow;
            wnd.OnOkClick += OnOk_DeviceClick;
            wnd.ShowDialog();
        }

        void btnTheme_OnToggleButtonChanged(object sender, bool lightThemeChecked)
        {
            // Only InitialTheme is stored here. The tooltip names the theme a click would switch
            // to.
            if (lightThemeChecked)
            {
                App.Context.UserSettings.InitialTheme = MLThemes.Themes.Light;
                btnTheme.ToolTip = "Switch to Dark theme";
            }
            else
            {
                App.Context.UserSettings.InitialTheme = MLThemes.Themes.Dark;
                btnTheme.ToolTip = "Switch to Light theme";
            }
        }

        private void btnDropDown_OnActionTriggered(object sender, EventArgs e)
        {
            ppIpList.IsOpen = true;
        }

        private void btnChangeSimulationFile_OnClick(object sender, RoutedEventArgs e)
        {
            // Changes the simulation file without touching the mode flags or the toggle.
            // Cancelling keeps the current name.
            var wnd = new SimulationSettings();
            if (wnd.ReadSimulationFile() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            txtbxSimulationFileName.TextBoxContent = ConnectionContext.SimulationFileName;
        }
    }
}
