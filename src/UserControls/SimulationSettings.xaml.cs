/*
 * Backs a chromeless settings window where the user picks either an emulator source (pattern,
 * capture length, line rate and signal coding) or a simulation file read from disk. The window is
 * its own DataContext, and its dependency properties carry the chosen coding, line rate and
 * pattern list to the XAML bindings. Choices are written to shared state: pattern length, capture
 * length, line rate and the SSPRQ flag go to App.Context, and picked file names and paths go to
 * ConnectionContext. One movable popup is reused for both the coding and line-rate pickers, and
 * their change events, hooked in the constructor, write back into this window. The OK button only
 * raises OnOkClick for the owner to act on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ML;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using DSOGen3.Converters;
using DSOGen3.Sections;
using DSOGen3.GUI;
using Fenlato.DSO.DotNet.SystemFramework;


using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for SimulationSettings.xaml
    /// </summary>
    public partial class SimulationSettings : MLChromelessWindow
    {
        
        /// <summary>
        /// Signal coding shown in the window, NRZ until the coding popup reports a choice through
        /// EyeModeSelectionControl_OnChannelModeChange.
        /// </summary>
        public static readonly DependencyProperty ChModeProperty = DependencyProperty.Register(
nameof(ChMode), typeof(SignalCodingEnum), typeof(SimulationSettings), new PropertyMetadata(SignalCodingEnum.NRZ));

        /// <summary>
        /// Defaults to true when nothing sets it.
        /// </summary>
        public static readonly DependencyProperty EnableSignalModeSelectionProperty = DependencyProperty.Register(
nameof(EnableSignalModeSelection), typeof(bool), typeof(SimulationSettings), new PropertyMetadata(true));

        /// <summary>
        /// Line rate shown in the window, 26.5625 by default;
        /// LineRateSelectionControl_OnLineRateChange sets it together with
        /// App.Context.DefaultLineRate, and its value seeds the line-rate picker each time that
        /// picker opens.
        /// </summary>
        public static readonly DependencyProperty LineRateProperty = DependencyProperty.Register(
nameof(LineRate), typeof(double), typeof(SimulationSettings), new PropertyMetadata(26.5625d));

        /// <summary>
        /// Pattern choices offered by cmbPattern; the constructor clears it and fills it with every
        /// PATTERN enum value in declaration order.
        /// </summary>
        public static readonly DependencyProperty SupportedPatternsProperty = DependencyProperty.Register(
nameof(SupportedPatterns), typeof(ObservableCollection<PATTERN>), typeof(SimulationSettings), new PropertyMetadata(new ObservableCollection<PATTERN>()));
       
        /// <summary>
        /// These four texts are registered without metadata, so each is null until something sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty CheckedTextSettingsProperty = DependencyProperty.Register(nameof(CheckedTextSettings), typeof(string), typeof(SimulationSettings));
        public static readonly DependencyProperty UnCheckedTextSettingsProperty = DependencyProperty.Register(nameof(UncheckedTextSettings), typeof(string), typeof(SimulationSettings));
        public static readonly DependencyProperty ToolTipCheckedTextSettingsProperty = DependencyProperty.Register(nameof(ToolTipCheckedTextSettings), typeof(string), typeof(SimulationSettings));
        public static readonly DependencyProperty ToolTipUnCheckedTextSettingsProperty = DependencyProperty.Register(nameof(ToolTipUnCheckedTextSettings), typeof(string), typeof(SimulationSettings));

        /// <summary>
        /// Coding picker shown inside floatingPopup; created once and reused every time hlkMode is
        /// triggered.
        /// </summary>
        private EyeModeSelectionPopup EyeModeSelectionControl = new EyeModeSelectionPopup();

        /// <summary>
        /// Line-rate picker shown inside floatingPopup; created once and reused every time the
        /// line-rate label is clicked.
        /// </summary>
        private LineRateSelectionPopup LineRateSelectionControl = new LineRateSelectionPopup();

              
        public static readonly DependencyProperty EnableLineRateProperty = DependencyProperty.Register(
nameof(EnableLineRate), typeof(bool), typeof(SimulationSettings), new PropertyMetadata(true));

        /// <summary>
        /// Single popup shared by both pickers; it holds one content at a time, so each handler
        /// that opens it sets PopupContent first.
        /// </summary>
        MLPopup floatingPopup = new MLPopup();

        /// <summary>
        /// Always false, so both pattern bindings pass false to PatternContentConverter as their
        /// parameter.
        /// </summary>
        private bool IsPAM4
        {
            get { return false; }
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

        public double LineRate
        {
            get { return (double)GetValue(LineRateProperty); }
            set { SetValue(LineRateProperty, value); }
        }

        public ObservableCollection<PATTERN> SupportedPatterns
        {
            get { return (ObservableCollection<PATTERN>)GetValue(SupportedPatternsProperty); }
            set { SetValue(SupportedPatternsProperty, value); }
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

        public bool EnableLineRate
        {
            get { return (bool)GetValue(EnableLineRateProperty); }
            set { SetValue(EnableLineRateProperty, value); }
        }

        /// <summary>
        /// The picker events are hooked here so the reused pickers report back for the whole life
        /// of the window, and SupportedPatterns is refilled before cmbPattern is bound to it.
        /// </summary>
        public SimulationSettings()
        {
            InitializeComponent();
            DataContext = this;
            // A local value takes precedence over inherited or styled font sizes for this window.
            SetValue(FontSizeProperty, 12.0d);
            tbtnSSPRQ.ToolTipIsEnabled = false;
            floatingPopup.PopupAlignment = PopupAlignment.Bottom;
            floatingPopup.IsMovable = true;
            // Both pickers share this fixed 130 by 200 popup size.
            floatingPopup.PopupProperties = new PopupProperties() { width = 130, height = 200 };

           

            EyeModeSelectionControl.OnChannelModeChange += EyeModeSelectionControl_OnChannelModeChange;
            LineRateSelectionControl.OnLineRateChange += LineRateSelectionControl_OnLineRateChange;


            // Clearing first keeps the enum values from being added twice if the collection
            // already holds entries.
            SupportedPatterns.Clear();
            foreach (PATTERN pattern in Enum.GetValues(typeof(PATTERN)))
            {
                SupportedPatterns.Add(pattern);
            }

            // One converter instance serves both bindings, each given IsPAM4 as its parameter.
            var converter = new PatternContentConverter();

                        

            cmbPattern.SetBinding(ML.MLComboBox.ItemsSourceProperty, new System.Windows.Data.Binding(nameof(SupportedPatterns))
            {
                Source = this,
                Converter = converter,
                ConverterParameter = IsPAM4,
                Mode = System.Windows.Data.BindingMode.TwoWay
            });
            cmbPattern.SetBinding(ML.MLComboBox.SelectedItemProperty, new System.Windows.Data.Binding(nameof(cmbPattern))
            {
                Source = this,
                Converter = converter,
                ConverterParameter = IsPAM4,
                Mode = System.Windows.Data.BindingMode.TwoWay
            });
        }
       

        /// <summary>
        /// Opens the file at filepath and deserializes its XML as T with XmlSerializer, disposing
        /// the reader afterwards; a missing file or XML that does not match T throws, and nothing
        /// here catches it.
        /// </summary>
        public static T DeserializeToObject<T>(string filepath) where T : class
        {
            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(T));

            using (StreamReader sr = new StreamReader(filepath))
            {
                return (T)ser.Deserialize(sr);
            }
        }

        #region ML Component events

        /// <summary>
        /// Emulator mode re-enables the pattern, line-rate, capture-length, coding and SSPRQ
        /// controls that simulator mode disables.
        /// </summary>
        private void rdbtnEmulator_RadioButtonChecked(object sender, RoutedEventArgs e)
        {
            cmbPattern.IsEnabled = true;
            lbl_linerate.IsEnabled = true;
            sml.IsEnabled = true;
            hlkMode.IsEnabled = true;
            tbtnSSPRQ.IsEnabled = true;
        }

        /// <summary>
        /// When the radio button is already checked, its handler is called directly so a click on
        /// the label still applies emulator mode.
        /// </summary>
        private void lblEmulator_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!rdbtnEmulator.RadioButtonIsChecked) rdbtnEmulator.RadioButtonIsChecked = true;
            else
                rdbtnEmulator_RadioButtonChecked(sender, e);
        }

        /// <summary>
        /// Lets the user pick a .xdsim file; on OK the label and ConnectionContext receive the file
        /// name and full path, while on cancel nothing changes. The dialog result is returned so
        /// the caller can tell whether a file was chosen.
        /// </summary>
        public System.Windows.Forms.DialogResult ReadSimulationFile()
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "xdsim files (*.xdsim)|*.xdsim"
            };

            System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                lblFileName.LabelContent = Path.GetFileName(openFileDialog.FileName);

                ConnectionContext.SimulationFileName = Path.GetFileName(openFileDialog.FileName);
                ConnectionContext.SimulationFilePath = openFileDialog.FileName;
            }

            return result;
        }

        /// <summary>
        /// Simulator mode disables the emulator controls and then asks for an XML, BIN or any file;
        /// a cancelled dialog keeps the previous file name and path while the controls stay
        /// disabled.
        /// </summary>
        private void rdbtnSimulator_RadioButtonChecked(object sender, RoutedEventArgs e)
        {
            cmbPattern.IsEnabled = false;
            lbl_linerate.IsEnabled = false;
            sml.IsEnabled = false;
            hlkMode.IsEnabled = false;
            tbtnSSPRQ.IsEnabled = false;

            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = "Xml files (*.xml)|*.xml|Bin files (*.bin)|*.bin|All files (*.*)|*.*"
            };

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                lblFileName.LabelContent = Path.GetFileName(openFileDialog.FileName);

                ConnectionContext.SimulationFileName = Path.GetFileName(openFileDialog.FileName);
                ConnectionContext.SimulationFilePath = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// As with lblEmulator_MouseDown, an already checked button has its handler called
        /// directly, which opens the file dialog again.
        /// </summary>
        private void lblSimulator_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!rdbtnSimulator.RadioButtonIsChecked) rdbtnSimulator.RadioButtonIsChecked = true;
            else
                rdbtnSimulator_RadioButtonChecked(sender, e);
        }

        /// <summary>
        /// Turning SSPRQ on fixes the pattern length at 65535 and locks the pattern combo box.
        /// </summary>
        private void tbtnSSPRQ_Checked(object sender, RoutedEventArgs e)
        {
            App.Context.DefaultPatternLength = 65535;

            // If cmbPattern is null, only the pattern length changes and DefaultSSPRQ keeps its
            // previous value.
            if (cmbPattern != null)
            {
                cmbPattern.SelectedItem = App.Context.DefaultPatternLength.ToString();
                cmbPattern.IsEnabled = false;

                App.Context.DefaultSSPRQ = true;
            }
        }

        /// <summary>
        /// Turning SSPRQ off unlocks the combo box and clears the flag, but DefaultPatternLength
        /// stays at its last value until another pattern is selected.
        /// </summary>
        private void tbtnSSPRQ_Unchecked(object sender, RoutedEventArgs e)
        {
            cmbPattern.IsEnabled = true;
            App.Context.DefaultSSPRQ = false;
        }

        /// <summary>
        /// The pattern length becomes both the minimum and the tick step of the capture length. For
        /// example, 127 gives a minimum of 127 with steps of 127, and SSPRQ counts as 65535. The
        /// rounded value is then stored as the capture length. A cleared selection changes nothing.
        /// </summary>
        private void cmbPattern_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            // Items are compared by their ToString text, so any non-numeric item other than SSPRQ
            // makes int.Parse throw.
            App.Context.DefaultPatternLength = e.AddedItems[0].ToString() != "SSPRQ" ? int.Parse(e.AddedItems[0].ToString()) : 65535;
            sml.TickFrequency = Convert.ToDouble(e.AddedItems[0].ToString() == "SSPRQ" ? "65535" : e.AddedItems[0].ToString());
            sml.MinValue = Convert.ToDouble(e.AddedItems[0].ToString() == "SSPRQ" ? "65535" : e.AddedItems[0].ToString());

            sml.Value = Common.RoundValue(Convert.ToInt32(cmbPattern.SelectedItem.ToString() == "SSPRQ" ? "65535" : cmbPattern.SelectedItem.ToString()), sml.Value);
            // The cast drops any fractional part left after rounding.
            App.Context.DefaultCaptureDataLength = (int)sml.Value;
        }

        /// <summary>
        /// Loads the coding picker into the shared popup and colors its labels and separator white
        /// in the dark theme and black otherwise, then shows it next to the clicked link.
        /// </summary>
        private void hlkMode_OnActionTriggered(object sender, EventArgs e)
        {
          
                floatingPopup.PopupContent = EyeModeSelectionControl;

                EyeModeSelectionControl.lbl.Foreground = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
                EyeModeSelectionControl.sep.SeparatorColor = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
                EyeModeSelectionControl.nrzLbl.Foreground = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
                EyeModeSelectionControl.pam4lbl.Foreground = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;


                MLPopupManager.getManager().ShowPopup(floatingPopup, sender);
          
        }

        #endregion

        #region MLComponent Event Handler

        /// <summary>
        /// Stores the picked coding and closes the shared popup, so a single choice ends the
        /// picker.
        /// </summary>
        private void EyeModeSelectionControl_OnChannelModeChange(SignalCodingEnum mode)
        {
            ChMode = mode;

            MLPopupManager.getManager().ClosePopup(floatingPopup);
        }

        /// <summary>
        /// Sets the window's LineRate and App.Context.DefaultLineRate to the same value; unlike the
        /// coding picker, the popup is left open here.
        /// </summary>
        private void LineRateSelectionControl_OnLineRateChange(double linerate)
        {
            LineRate = App.Context.DefaultLineRate = linerate;
        }

        /// <summary>
        /// Enter snaps the typed capture length to the selected pattern's length but, unlike losing
        /// focus, does not store it in App.Context.DefaultCaptureDataLength.
        /// </summary>
        private void sml_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (cmbPattern.SelectedItem != null)
                {
                    // SSPRQ is rounded with 65535, as in sml_LostFocus.
                    sml.Value = Common.RoundValue(cmbPattern.SelectedItem.ToString() == "SSPRQ"? 65535 : Convert.ToInt32(cmbPattern.SelectedItem.ToString()), sml.Value);
                }
                else
                {
                    MLMsgBox.Show("Error", "Please select a pattern");
                }
            }
        }

        private void sml_LostFocus(object sender, RoutedEventArgs e)
        {
            if (cmbPattern.SelectedItem != null)
            {
                // The SSPRQ item has no numeric text, so it is rounded with 65535, the same length
                // tbtnSSPRQ_Checked sets.
                sml.Value = Common.RoundValue(cmbPattern.SelectedItem.ToString() == "SSPRQ"? 65535 : Convert.ToInt32(cmbPattern.SelectedItem.ToString()), sml.Value);
                App.Context.DefaultCaptureDataLength = (int)sml.Value;
            }

              
        }

        /// <summary>
        /// Warns when the capture-length control is clicked before a pattern is chosen; the event
        /// is not marked handled, so the click still reaches the control.
        /// </summary>
        private void sml_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cmbPattern.SelectedItem == null)
            {
                MLMsgBox.Show("Error", "Please select a pattern");
            }
        }

        /// <summary>
        /// Loads the line-rate picker into the shared popup, seeded with the current LineRate, and
        /// applies the current theme to the popup after showing it.
        /// </summary>
        private void lbl_linerate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            floatingPopup.PopupContent = LineRateSelectionControl;
            LineRateSelectionControl.SelectedLineRate = LineRate;

            LineRateSelectionControl.lbl.Foreground = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;
            LineRateSelectionControl.Sep.SeparatorColor = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Dark ? Brushes.White : Brushes.Black;

            MLPopupManager.getManager().ShowPopup(floatingPopup, sender);
            floatingPopup.ChangeVisual(App.Context.UserSettings.Theme);
        }

        #endregion

        /// <summary>
        /// Raised by the OK button with this window as sender; the window itself neither closes nor
        /// validates anything.
        /// </summary>
        public event System.Windows.RoutedEventHandler OnOkClick;

        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            OnOkClick?.Invoke(this, e);
        }
    }
}
