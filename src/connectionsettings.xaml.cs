/*
 * A settings window that serves either a connected device or a simulation, chosen once in the
 * constructor from ConfigurationData.IsSimulating. That choice sets the width, which controls are
 * shown, their left margins, the captions of the shared toggle tbtn and which pair of
 * Checked/Unchecked handlers it receives. Dependency properties hold the values the XAML binds to,
 * and the handlers write user choices into shared state in App.Context and ConfigurationData:
 * pattern and capture lengths, the SSPRQ flag, phase-shifter use and an input frequency of
 * LineRate * 1000 divided by a Baud divider. One floating popup is reused for the channel-mode and
 * line-rate pickers, which report back through events subscribed in the constructor. In
 * simulation, switching tbtn off loads a SimulationModel file and copies its settings into the
 * window.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using ML;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DSOGen3.Converters;
using DSOGen3.Sections;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for ConnectionSettings.xaml
    /// </summary>
    public partial class ConnectionSettings : MLChromelessWindow
    {
        /// <summary>
        /// Default divider list; every item must stay in "Baud/N" form because the input-frequency
        /// code parses the integer after the '/'.
        /// </summary>
        public static readonly DependencyProperty InputFreqProperty =
          DependencyProperty.Register("InputFreq", typeof(ObservableCollection<string>), typeof(ConnectionSettings), new PropertyMetadata(new ObservableCollection<string> { "Baud/8", "Baud/16", "Baud/32", "Baud/64", "Baud/128", "Baud/256", "Baud/512", "Baud/1024" }));

        /// <summary>
        /// Only the device branch of the constructor uses this, as the ItemsSource of cmbInputFreq,
        /// with its first item ("Baud/8") selected.
        /// </summary>
        private ObservableCollection<string> InputFreq
        {
            get { return (ObservableCollection<string>)GetValue(InputFreqProperty); }
            set { SetValue(InputFreqProperty, value); }
        }

        /// <summary>
        /// Starts as NRZ and is changed by the channel-mode popup or by loading a simulation file.
        /// </summary>
        public static readonly DependencyProperty ChModeProperty =
            DependencyProperty.Register("ChMode", typeof(SignalCodingEnum), typeof(ConnectionSettings), new PropertyMetadata(SignalCodingEnum.NRZ));

        public static readonly DependencyProperty EnableSignalModeSelectionProperty =
            DependencyProperty.Register("EnableSignalModeSelection", typeof(bool), typeof(ConnectionSettings), new PropertyMetadata(true));

        /// <summary>
        /// The constructor clears this collection and refills it with the PATTERN values.
        /// </summary>
        public static readonly DependencyProperty SupportedPatternsProperty =
            DependencyProperty.Register("SupportedPatterns", typeof(ObservableCollection<PATTERN>), typeof(ConnectionSettings), new PropertyMetadata(new ObservableCollection<PATTERN>()));

        public static readonly DependencyProperty EnableLineRateProperty =
            DependencyProperty.Register("EnableLineRate", typeof(bool), typeof(ConnectionSettings), new PropertyMetadata(true));

        /// <summary>
        /// Default 26.5625; with "Baud/8" selected this gives an input frequency of 26562.5 / 8 =
        /// 3320.3125.
        /// </summary>
        public static readonly DependencyProperty LineRateProperty =
            DependencyProperty.Register("LineRate", typeof(double), typeof(ConnectionSettings), new PropertyMetadata(26.5625));

        /// <summary>
        /// The four text properties below are assigned in the constructor, with one set of captions
        /// and tooltips for device mode and another for simulation mode.
        /// </summary>
        public static readonly DependencyProperty CheckedTextSettingsProperty=
            DependencyProperty.Register("CheckedTextSettings", typeof(string), typeof(ConnectionSettings));
         public static readonly DependencyProperty UnCheckedTextSettingsProperty=
            DependencyProperty.Register("UncheckedTextSettings", typeof(string), typeof(ConnectionSettings));

        public static readonly DependencyProperty ToolTipCheckedTextSettingsProperty =
            DependencyProperty.Register("ToolTipCheckedTextSettings", typeof(string), typeof(ConnectionSettings));

        public static readonly DependencyProperty ToolTipUnCheckedTextSettingsProperty =
            DependencyProperty.Register("ToolTipUnCheckedTextSettings", typeof(string), typeof(ConnectionSettings));
        /// <summary>
        /// Returns false, so both pattern bindings in the constructor pass false as the converter
        /// parameter.
        /// </summary>
        private bool IsPAM4
        {
            get
            {
                return false;
            }
        }

        public SignalCodingEnum ChMode
        {
            get { return (SignalCodingEnum)GetValue(ChModeProperty); }
            set { SetValue(ChModeProperty, value); }
        }

        public bool EnableSignalModeSelection
        {
            get { return (bool)GetValue(EnableSignalModeSelectionProperty); }
            set { SetValue(EnableSignalModeSelectionProperty, value); }
        }

        public ObservableCollection<PATTERN> SupportedPatterns
        {
            get { return (ObservableCollection<PATTERN>)GetValue(SupportedPatternsProperty); }
            set { SetValue(SupportedPatternsProperty, value); }
        }

        public bool EnableLineRate
        {
            get { return (bool)GetValue(EnableLineRateProperty); }
            set { SetValue(EnableLineRateProperty, value); }
        }
        public double LineRate
        {
            get { return (double)GetValue(LineRateProperty); }
            set { SetValue(LineRateProperty, value); }
        }

        public string CheckedTextSettings
        {
            get { return (string)GetValue(CheckedTextSettingsProperty); }
            set { SetValue(CheckedTextSettingsProperty, value); }
        }
        public string UncheckedTextSettings
        {
            get { return (string)GetValue(UnCheckedTextSettingsProperty); }
            set { SetValue(UnCheckedTextSettingsProperty, value); }
        }


        public string ToolTipCheckedTextSettings
        {
            get { return (string)GetValue(ToolTipCheckedTextSettingsProperty); }
            set { SetValue(ToolTipCheckedTextSettingsProperty, value); }
        }
        public string ToolTipUnCheckedTextSettings
        {
            get { return (string)GetValue(ToolTipUnCheckedTextSettingsProperty); }
            set { SetValue(ToolTipUnCheckedTextSettingsProperty, value); }
        }

        /// <summary>
        /// The popup controls are created once per window and reused on every open; their events
        /// are subscribed once in the constructor.
        /// </summary>
        EyeModeSelectionPopup EyeModeSelectionControl = new EyeModeSelectionPopup();
        LineRateSelectionPopup LineRateSelectionControl = new LineRateSelectionPopup();
        MLPopup floatingPopup = new MLPopup();
        MLChromelessWindow cw = new MLChromelessWindow();

        /// <summary>
        /// Every branch-specific step below depends on ConfigurationData.IsSimulating, which is
        /// read when the window is built, so the layout does not follow later changes of that flag.
        /// </summary>
        public ConnectionSettings()
        {
            // DataContext is set before InitializeComponent so that bindings created from the XAML
            // resolve against this window's own properties.
            this.DataContext = this;
            InitializeComponent();  
            this.SetValue(TextBlock.FontSizeProperty, 12.0);
            this.Title = (App.Context.DSODevice.ConfigurationData.IsSimulating ? "Simulation" : "Device")+" Settings";

            if (!App.Context.DSODevice.ConfigurationData.IsSimulating)
            {

                // With a PTB present, its toggle is shown and tbtn moves to grid column 1 to make
                // room.
                if (App.Context.DSODevice.ConfigurationData.HasPTB)
                {
                    this.Ptb.Visibility = Visibility.Visible;
                    Grid.SetColumn(this.tbtn, 1);
                }
                this.Width = 600;
                this.tbtnElectricalOptical.Visibility = Visibility.Visible;
                this.cmbInputFreq.Visibility = Visibility.Visible;
                cmbInputFreq.ItemsSource = InputFreq;
                cmbInputFreq.SelectedItem = InputFreq[0];
                this.lbl_InputFreq.Visibility = Visibility.Visible;
                // Only the left margin is replaced in these lines; top, right and bottom are kept
                // from the XAML values.
                this.tbtn.Margin = new Thickness(90, this.tbtn.Margin.Top, this.tbtn.Margin.Right, this.tbtn.Margin.Bottom);
                this.tbtnSSPRQ.Margin = new Thickness(-35, this.tbtnSSPRQ.Margin.Top, this.tbtnSSPRQ.Margin.Right, this.tbtnSSPRQ.Margin.Bottom);
                this.lbl_pattern.Margin = new Thickness(-77, this.lbl_pattern.Margin.Top, this.lbl_pattern.Margin.Right, this.lbl_pattern.Margin.Bottom);
                this.cmbPattern.Margin = new Thickness(-185, this.cmbPattern.Margin.Top, this.cmbPattern.Margin.Right, this.cmbPattern.Margin.Bottom);
                this.lbl_linerate.Margin = new Thickness(-100, this.lbl_linerate.Margin.Top, this.lbl_linerate.Margin.Right, this.lbl_linerate.Margin.Bottom);
                this.smlLabel.Margin = new Thickness(-75, this.smlLabel.Margin.Top, this.smlLabel.Margin.Right, this.smlLabel.Margin.Bottom);
                this.sml.Margin = new Thickness(-350, this.sml.Margin.Top, this.sml.Margin.Right, this.sml.Margin.Bottom);
                CheckedTextSettings = "Phase-Shifter";
                UncheckedTextSettings = "PLL";
                ToolTipCheckedTextSettings = "Switch to PLL";
                ToolTipUnCheckedTextSettings = "Switch to Phase Shifter";
                // IsChecked is set before the handlers are attached, so no phase-shifter handler
                // runs here and UsePhaseShifter is not written during construction.
                tbtn.IsChecked = false;
                tbtn.Checked += Tbtn_PahseShifterChecked;
                tbtn.Unchecked += Tbtn_PahseShifterUnChecked;
            }
            else
            {
                // Simulation layout: a narrower window, the device-only controls hidden or
                // collapsed, and tbtn spanning two columns in column 0.
                this.Width = 400;
                this.tbtnElectricalOptical.Visibility = Visibility.Hidden;
                this.cmbInputFreq.Visibility = Visibility.Hidden;
                this.lbl_InputFreq.Visibility = Visibility.Hidden;
                this.Ptb.Visibility = Visibility.Collapsed;
                this.lbl_InputFreq.Visibility = Visibility.Hidden;
                this.tbtn.Margin = new Thickness(20, this.tbtn.Margin.Top, this.tbtn.Margin.Right, this.tbtn.Margin.Bottom);
                this.tbtnSSPRQ.Margin = new Thickness(20, this.tbtnSSPRQ.Margin.Top, this.tbtnSSPRQ.Margin.Right, this.tbtnSSPRQ.Margin.Bottom);
                this.lbl_pattern.Margin = new Thickness(-20, this.lbl_pattern.Margin.Top, this.lbl_pattern.Margin.Right, this.lbl_pattern.Margin.Bottom);
                this.cmbPattern.Margin = new Thickness(-125, this.cmbPattern.Margin.Top, this.cmbPattern.Margin.Right, this.cmbPattern.Margin.Bottom);
                this.lbl_linerate.Margin = new Thickness(-10, this.lbl_linerate.Margin.Top, this.lbl_linerate.Margin.Right, this.lbl_linerate.Margin.Bottom);
                this.smlLabel.Margin = new Thickness(-5, this.smlLabel.Margin.Top, this.smlLabel.Margin.Right, this.smlLabel.Margin.Bottom);
                this.sml.Margin = new Thickness(-10, this.sml.Margin.Top, this.sml.Margin.Right, this.sml.Margin.Bottom);
                Grid.SetColumn(this.tbtn, 0);
                Grid.SetColumnSpan(this.tbtn, 2);
                CheckedTextSettings = "Emulator";
                UncheckedTextSettings = "File";
                ToolTipCheckedTextSettings = "Switch to File";
                ToolTipUnCheckedTextSettings = "Switch to Emulator";
                // IsChecked is not set in this branch, so tbtn keeps its XAML state; the handlers
                // also ignore events raised before the window is loaded.
                this.tbtn.Checked += tbtnSimulationFrom_Checked;
                this.tbtn.Unchecked += tbtnSimulationFrom_Unchecked;
            }
            this.MouseLeftButtonUp += SimulationSettings_MouseLeftButtonUp;

            // Both pickers share this popup, which can be moved and is sized 130 by 200.
            floatingPopup.PopupAlignment = PopupAlignment.CURSORTOPLHSBOTTOM;
            floatingPopup.IsMovable = true;
            floatingPopup.PopupProperties = new PopupProperties() { width = 130, height = 200 };

            EyeModeSelectionControl.OnChannelModeChange += SimulationSettings_OnChannelModeChange;
            LineRateSelectionControl.OnLineRateChange += SimulationSettings_OnLineRateChange;

            // Items are added in the order Enum.GetValues returns them.
            SupportedPatterns.Clear();
            foreach (var item in Enum.GetValues(typeof(PATTERN)))
            {
                SupportedPatterns.Add((PATTERN)item);
            }

            PatternContentConverter patternContentConverter = new PatternContentConverter();

            // The item list goes through PatternContentConverter before it reaches the combo box.
            cmbPattern.SetBinding(MLComboBox.ItemsSourceProperty, new Binding("SupportedPatterns") { Source = this, Converter = patternContentConverter, ConverterParameter = IsPAM4, Mode = BindingMode.TwoWay });
            cmbPattern.SetBinding(MLComboBox.SelectedItemProperty, new Binding("cmbPattern") { Source = this, Converter = patternContentConverter, ConverterParameter = IsPAM4, Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// Phase-shifter mode hides the sample slider and its label, shows the phase-shifter grid
        /// and stores the choice in ConfigurationData.
        /// </summary>
        private void Tbtn_PahseShifterChecked(object sender, RoutedEventArgs e)
        {
            sml.Visibility = Visibility.Hidden;
            smlLabel.Visibility = Visibility.Hidden;
            grdPhaseShifterSett.Visibility = Visibility.Visible;
            App.Context.DSODevice.ConfigurationData.UsePhaseShifter = true;
        }
        /// <summary>
        /// PLL mode restores the slider and collapses the phase-shifter grid, so the grid takes no
        /// layout space.
        /// </summary>
        private void Tbtn_PahseShifterUnChecked(object sender, RoutedEventArgs e)
        {
            sml.Visibility = Visibility.Visible;
            smlLabel.Visibility = Visibility.Visible;
            grdPhaseShifterSett.Visibility = Visibility.Collapsed;
            App.Context.DSODevice.ConfigurationData.UsePhaseShifter = false;
        }
        private void SimulationSettings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Switching back to the emulator: enables the local controls and the matching controls in
        /// the main device properties panel, clears the file flag and clears the stored file name
        /// and path.
        /// </summary>
        private void tbtnSimulationFrom_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                this.cmbPattern.IsEnabled = true;
                this.lbl_linerate.IsEnabled = true;
                this.sml.IsEnabled = true;
                this.hlkMode.IsEnabled = true;
                this.tbtnSSPRQ.IsEnabled = true;
                App.Context.Controls.IsVerticalSettingsEnabled = true;
                MainController.GetManager().DevicePropertiesPanelObj.ConfigSettings.cmbPattern.IsEnabled = true;
                MainController.GetManager().DevicePropertiesPanelObj.ConfigSettings.hlkMode.IsEnabled = true;
                App.Context.Controls.IsSimulatingFromFile = false;
                // The chained assignment empties the label and puts the same empty string in str,
                // which then clears both ConnectionContext values.
                string str = lblFileName.LabelContent = String.Empty;
                ConnectionContext.SimulationFilePath = str;
                ConnectionContext.SimulationFileName = str;
            }
        }
        /// <summary>
        /// Switching to file simulation disables pattern, line rate, slider, mode and SSPRQ
        /// controls here and in the main panel before the file dialog opens; the dialog only runs
        /// once the window is loaded.
        /// </summary>
        private void tbtnSimulationFrom_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                this.cmbPattern.IsEnabled = false;
                this.lbl_linerate.IsEnabled = false;
                this.sml.IsEnabled = false;
                this.hlkMode.IsEnabled = false;
                this.tbtnSSPRQ.IsEnabled = false;
                App.Context.Controls.IsVerticalSettingsEnabled = false;
                MainController.GetManager().DevicePropertiesPanelObj.ConfigSettings.cmbPattern.IsEnabled = false;
                MainController.GetManager().DevicePropertiesPanelObj.ConfigSettings.hlkMode.IsEnabled = false;
                App.Context.Controls.IsSimulatingFromFile = true;

                System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
                // The XML filter comes first and is the default; whatever file is picked is still
                // read by XmlSerializer, so a .bin file that is not SimulationModel XML fails with
                // InvalidOperationException.
                openFile.Filter = "Xml files (*.xml)|*.xml|Bin files (*.bin)|*.bin|All files (*.*)|*.*";
                // On cancel nothing is loaded and the switch goes back to the emulator, whose
                // handler enables the controls again.
                if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The file name and path are stored before the file is read, so after a load
                    // or validation error they remain set and the controls remain disabled.
                    lblFileName.LabelContent = System.IO.Path.GetFileName(openFile.FileName);
                    ConnectionContext.SimulationFileName =  System.IO.Path.GetFileName(openFile.FileName);
                    ConnectionContext.SimulationFilePath = openFile.FileName;
                    // XmlSerializer.Deserialize throws InvalidOperationException for a file that
                    // does not match SimulationModel; it is reported like a missing entry.
                    try
                    {
                        App.Context.SimulationConfig = DeserializeToObject<DSOGen3.Wrappers.SimulationModel>(openFile.FileName);
                    }
                    catch (InvalidOperationException ex)
                    {
                        MLMsgBox.Show("Error", "Invalid simulation file : " + ex.Message);
                        return;
                    }

                    // Any ErrorType other than NoError is reported by its enum name, and none of
                    // the file's values are applied.
                    DSOGen3.Wrappers.SimulationModel.ErrorType err = App.Context.SimulationConfig.CheckForError();
                    if (err != Wrappers.SimulationModel.ErrorType.NoError)
                    {
                        MLMsgBox.Show("Error", "Missing Configuration : " + err.ToString());
                        return;
                    }

                    // Copies the validated file's values into the window: line rate, pattern
                    // length as both combo text and selected item, sample count as slider value,
                    // and signal coding.
                    LineRate = App.Context.SimulationConfig.LineRate.Value;
                    cmbPattern.ComboboxText = ((double)App.Context.SimulationConfig.PatternLength.Value).ToString();
                    cmbPattern.SelectedItem = (double)App.Context.SimulationConfig.PatternLength.Value;
                    sml.Value = App.Context.SimulationConfig.Samples.Count;
                    // Only the exact string "NRZ" selects NRZ; any other value, null included,
                    // selects PAM4.
                    ChMode = (App.Context.SimulationConfig.SignalCoding == "NRZ") ? SignalCodingEnum.NRZ : SignalCodingEnum.PAM4;
                }
                else
                    this.tbtn.IsChecked = true;
            }
        }
        private void cmbPattern_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection adds no item and changes nothing. An added item's text is an
            // integer, such as "127".
            if (e.AddedItems.Count == 0)
                return;
            // int.Parse throws FormatException if the item text is not an integer.
            App.Context.DefaultPatternLength = int.Parse(e.AddedItems[0].ToString());
            // With pattern 127 the slider's tick spacing and minimum both become 127; its value is
            // then run through Common.RoundValue with the selected pattern length and stored as
            // DefaultCaptureDataLength.
            sml.TickFrequency = Convert.ToDouble(e.AddedItems[0].ToString());
            sml.MinValue = Convert.ToDouble(e.AddedItems[0].ToString());
            sml.Value = Common.RoundValue(Convert.ToInt32(cmbPattern.SelectedItem.ToString()), sml.Value);
            App.Context.DefaultCaptureDataLength = (int)sml.Value;
        }
        /// <summary>
        /// Reads any XML-serializable class from a file. DTD processing is prohibited and no
        /// resolver is set, so a document with a DTD makes the reader throw XmlException, which
        /// Deserialize reports as InvalidOperationException; both readers are disposed when the
        /// method returns or throws.
        /// </summary>
        public static T DeserializeToObject<T>(string filepath) where T : class
        {
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(T));

            using (System.IO.StreamReader sr = new System.IO.StreamReader(filepath))
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(sr, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (T)ser.Deserialize(reader);
            }
        }
        /// <summary>
        /// Raised by the OK button with this window as sender; the button handler does nothing
        /// else, so anything beyond raising the event is up to subscribers.
        /// </summary>
        public event RoutedEventHandler OnOkClick;
        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // With no subscribers the click has no effect.
            if (OnOkClick != null)
            {
                OnOkClick(this, e);
            }
        }
        /// <summary>
        /// Fills the shared popup with the channel-mode picker, colours its labels and separator
        /// white for the dark theme and black otherwise, then shows it at the clicked control.
        /// </summary>
        private void hlkMode_OnActionTriggered(object sender, EventArgs e)
        {
            floatingPopup.PopupContent = EyeModeSelectionControl;
            EyeModeSelectionControl.lbl.Foreground = App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
            EyeModeSelectionControl.sep.SeparatorColor = App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
            EyeModeSelectionControl.nrzLbl.Foreground = App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
            EyeModeSelectionControl.pam4lbl.Foreground = App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
            MLPopupManager.getManager().ShowPopup(floatingPopup, sender, false, true);
        }
        /// <summary>
        /// Called by the picker: stores the chosen mode in ChMode and closes the shared popup.
        /// </summary>
        private void SimulationSettings_OnChannelModeChange(SignalCodingEnum mode)
        {
            ChMode = mode;
            MLPopupManager.getManager().ClosePopup(floatingPopup);
        }
        private void lbl_linerate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            floatingPopup.PopupContent = LineRateSelectionControl;
            // Seeds the picker with the current rate so it opens on the value already in use.
            LineRateSelectionControl.SelectedLineRate = LineRate;
            LineRateSelectionControl.lbl.Foreground = App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
            LineRateSelectionControl.Sep.SeparatorColor = App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
            MLPopupManager.getManager().ShowPopup(floatingPopup, sender, false, true);
            // The theme is applied to the popup after it has been shown.
            floatingPopup.ChangeVisual(App.Context.UserSettings.Theme);
            // Uses the LineRate current at the click; a rate picked in the popup is applied by
            // SimulationSettings_OnLineRateChange. Only the device branch of the constructor
            // selects an item in cmbInputFreq, so in simulation nothing is computed.
            if (cmbInputFreq.SelectedItem != null)
                App.Context.DSODevice.ConfigurationData.InputFrequency = LineRate * 1000 / int.Parse(cmbInputFreq.SelectedItem.ToString().Substring(cmbInputFreq.SelectedItem.ToString().IndexOf('/') + 1));
        }
        /// <summary>
        /// Called by the line-rate picker. Example: 53.125 with "Baud/32" gives 53125 / 32 =
        /// 1660.15625.
        /// </summary>
        private void SimulationSettings_OnLineRateChange(double linerate)
        {
            LineRate = linerate;
            if (cmbInputFreq.SelectedItem != null)
                App.Context.DSODevice.ConfigurationData.InputFrequency = LineRate * 1000 / int.Parse(cmbInputFreq.SelectedItem.ToString().Substring(cmbInputFreq.SelectedItem.ToString().IndexOf('/') + 1));
        }

        /// <summary>
        /// SSPRQ fixes the pattern length at 65535 and locks the pattern combo box.
        /// </summary>
        private void tbtnSSPRQ_Checked(object sender, RoutedEventArgs e)
        {
            App.Context.DefaultPatternLength = 65535;
            // If cmbPattern is still null, only DefaultPatternLength changes and DefaultSSPRQ is
            // left as it was.
            if (cmbPattern != null)
            {
                cmbPattern.SelectedItem = App.Context.DefaultPatternLength.ToString();
                cmbPattern.IsEnabled = false;
                App.Context.DefaultSSPRQ = true;

            }
        }
        /// <summary>
        /// Unlocks the combo box and clears the flag; DefaultPatternLength keeps 65535 until
        /// another pattern is selected.
        /// </summary>
        private void tbtnSSPRQ_Unchecked(object sender, RoutedEventArgs e)
        {
            cmbPattern.IsEnabled = true;
            App.Context.DefaultSSPRQ = false;
        }
        /// <summary>
        /// txt_acc is shown while this toggle is checked and collapsed, taking no space, while it
        /// is unchecked.
        /// </summary>
        private void tbtnAcc_Checked(object sender, RoutedEventArgs e)
        {
            txt_acc.Visibility = Visibility.Visible;
        }
        private void tbtnAcc_Unchecked(object sender, RoutedEventArgs e)
        {
            txt_acc.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Enter rounds the slider value against the selected pattern length but, unlike losing
        /// focus, does not store DefaultCaptureDataLength.
        /// </summary>
        private void sml_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (cmbPattern.SelectedItem != null)
                {
                    // Convert.ToInt32 throws FormatException if the selected item's text is not an
                    // integer.
                    sml.Value = Common.RoundValue(Convert.ToInt32(cmbPattern.SelectedItem.ToString()), sml.Value);

                }
                else
                {
                    MLMsgBox.Show("Error", "Please select a pattern");
                }
            }
        }

        /// <summary>
        /// Losing focus rounds the slider value and stores it as the capture length; with no
        /// pattern selected, nothing changes.
        /// </summary>
        private void sml_LostFocus(object sender, RoutedEventArgs e)
        {
            if (cmbPattern.SelectedItem != null)
            {
                sml.Value = Common.RoundValue(Convert.ToInt32(cmbPattern.SelectedItem.ToString()), sml.Value);
                App.Context.DefaultCaptureDataLength = (int)sml.Value;
            }

        }

        /// <summary>
        /// The warning does not set e.Handled, so the click still reaches the slider after the
        /// message.
        /// </summary>
        private void sml_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cmbPattern.SelectedItem == null)
            {
                MLMsgBox.Show("Error", "Please select a pattern");
            }
        }

        private void txt_acc_LostFocus(object sender, RoutedEventArgs e)
        {

        }


        private void txt_acc_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void ntxtPhaseShifterSteps_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void ntxtPhaseShifterSteps_OnValueChanged(object sender, double value)
        {

        }

        private void Ptb_Checked(object sender, RoutedEventArgs e)
        {
            // Ptb writes the same DefaultSSPRQ flag as tbtnSSPRQ, so whichever toggle changed last
            // decides it.
            App.Context.DefaultSSPRQ = true;

        }

        /// <summary>
        /// Clears the shared flag even if tbtnSSPRQ is still checked.
        /// </summary>
        private void Ptb_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Context.DefaultSSPRQ = false;
        }
        private void cmbInputFreq_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            // The divider is the integer after the '/' in the selected item, so items must keep
            // the "Baud/N" form. Example: LineRate 26.5625 with "Baud/16" gives 26562.5 / 16 =
            // 1660.15625. A cleared selection carries no added item and changes nothing.
            if (e.AddedItems.Count == 0)
                return;
            App.Context.DSODevice.ConfigurationData.InputFrequency = LineRate * 1000 / int.Parse(e.AddedItems[0].ToString().Substring(e.AddedItems[0].ToString().IndexOf('/') + 1));
        }

      

        private void tbtnElectricalOptical_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void tbtnElectricalOptical_Unchecked(object sender, RoutedEventArgs e)
        {

        }
    }
}
