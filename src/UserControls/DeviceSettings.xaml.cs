/*
 * A settings window that reads the device configuration into its controls, lets the user pick
 * pattern, line rate, channel mode, input-frequency divider and capture length, and writes the
 * choices into App.Context and its DSODevice.ConfigurationData. The constructor fills the pattern
 * list from the PATTERN enum and binds the pattern combo box to this window's own properties. Two
 * popups share one floating host and report channel mode and line rate back through events.
 * Pattern, capture-length and clock-source handlers recompute capture length and step count
 * through CalValue. The OK handler stores the final values and then raises OnOkClick.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DSOGen3;
using DSOGen3.Converters;
using DSOGen3.Sections;
using Fenlato.DSO.DotNet.SystemFramework;
using ML;
using static ML.MLThemes;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for DeviceSettings.xaml
    /// </summary>
    public partial class DeviceSettings : MLChromelessWindow
    {
        /// <summary>
        /// Raised as the last step of btnOk_OnClick; an empty user-defined frequency returns before
        /// it, so listeners never see that case.
        /// </summary>
        public event RoutedEventHandler OnOkClick;

        /// <summary>
        /// Starts false; btnShowHideAdvanced_MouseDown flips it and resizes the window by
        /// advancedGridSize in the same step.
        /// </summary>
        public static readonly DependencyProperty IsAdvancedSettingsVisibleProperty =
            DependencyProperty.Register("IsAdvancedSettingsVisible", typeof(bool), typeof(DeviceSettings),
            new PropertyMetadata(false));

        public bool IsAdvancedSettingsVisible
        {
            get { return (bool)GetValue(IsAdvancedSettingsVisibleProperty); }
            set { SetValue(IsAdvancedSettingsVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsPhaseShifterInUseProperty =
            DependencyProperty.Register("IsPhaseShifterInUse", typeof(bool), typeof(DeviceSettings),
            new PropertyMetadata(true));

        public bool IsPhaseShifterInUse
        {
            get { return (bool)GetValue(IsPhaseShifterInUseProperty); }
            set { SetValue(IsPhaseShifterInUseProperty, value); }
        }

        /// <summary>
        /// Starts at 26.5625 but is replaced from the configuration on Loaded and by the line-rate
        /// popup; the input frequency is always derived as LineRate × 1000 divided by the selected
        /// divider.
        /// </summary>
        public static readonly DependencyProperty LineRateProperty =
             DependencyProperty.Register("LineRate", typeof(double), typeof(DeviceSettings), new PropertyMetadata(26.5625));
        public double LineRate
        {
            get { return (double)GetValue(LineRateProperty); }
            set { SetValue(LineRateProperty, value); }
        }

        /// <summary>
        /// Holds either "SSPRQ" or a decimal pattern length as text; every reader maps "SSPRQ" to
        /// 65535 and parses any other value with int.Parse.
        /// </summary>
        public static readonly DependencyProperty selectedPatternProperty =
            DependencyProperty.Register("selectedPattern", typeof(string), typeof(DeviceSettings), new PropertyMetadata("127"));
        public string selectedPattern
        {
            get { return (string)GetValue(selectedPatternProperty); }
            set { SetValue(selectedPatternProperty, value); }
        }

        /// <summary>
        /// Every item except "User-Defined" must end in an integer after '/', because the
        /// input-frequency code parses that part as the divider.
        /// </summary>
        public static readonly DependencyProperty InputFreqProperty =
            DependencyProperty.Register("InputFreq", typeof(ObservableCollection<string>), typeof(DeviceSettings), new PropertyMetadata(new ObservableCollection<string> { "Rate/8", "Rate/16", "Rate/32", "Rate/64", "Rate/128", "Rate/256", "Rate/512", "Rate/1024", "User-Defined" }));
        private ObservableCollection<string> InputFreq
        {
            get { return (ObservableCollection<string>)GetValue(InputFreqProperty); }
            set { SetValue(InputFreqProperty, value); }
        }

        /// <summary>
        /// Starts as NRZ and is changed only by the channel-mode popup; it decides whether the
        /// line-rate label shows Gbit/s or Gbaud/s.
        /// </summary>
        public static readonly DependencyProperty ChModeProperty =
            DependencyProperty.Register("ChMode", typeof(SignalCodingEnum), typeof(DeviceSettings), new PropertyMetadata(SignalCodingEnum.NRZ));

        public SignalCodingEnum ChMode
        {
            get { return (SignalCodingEnum)GetValue(ChModeProperty); }
            set { SetValue(ChModeProperty, value); }
        }
        /// <summary>
        /// Always false, so the pattern list binding passes false as its converter parameter
        /// whatever ChMode holds.
        /// </summary>
        private bool IsPAM4 => false;

        /// <summary>
        /// The constructor clears this collection and refills it with every PATTERN enum value
        /// before it is bound to the combo box.
        /// </summary>
        public static readonly DependencyProperty SupportedPatternsProperty =
            DependencyProperty.Register("SupportedPatterns", typeof(ObservableCollection<PATTERN>), typeof(DeviceSettings), new PropertyMetadata(new ObservableCollection<PATTERN>()));

        public ObservableCollection<PATTERN> SupportedPatterns
        {
            get { return (ObservableCollection<PATTERN>)GetValue(SupportedPatternsProperty); }
            set { SetValue(SupportedPatternsProperty, value); }
        }

        /// <summary>
        /// True while "User-Defined" is the selected divider; while it is set, line-rate changes
        /// leave InputFrequency alone.
        /// </summary>
        public static readonly DependencyProperty IsUserDefinedInputFreqProperty =
            DependencyProperty.Register("IsUserDefinedInputFreq", typeof(bool), typeof(DeviceSettings), new PropertyMetadata(default(bool)));

        public bool IsUserDefinedInputFreq
        {
            get { return (bool)GetValue(IsUserDefinedInputFreqProperty); }
            set { SetValue(IsUserDefinedInputFreqProperty, value); }
        }


        private EyeModeSelectionPopup EyeModeSelectionControl = new EyeModeSelectionPopup();
        private LineRateSelectionPopup LineRateSelectionControl = new LineRateSelectionPopup();
        /// <summary>
        /// A single popup host shared by both selection controls; each opener swaps PopupContent in
        /// before showing it.
        /// </summary>
        MLPopup floatingPopup = new MLPopup();

        public List<double> AvailableRates = new List<double> { 53.125, 26.5625, 25.78125, 25, 14.025, 14, 13.64, 10.709, 10.625, 10.3125, 10 };

        /// <summary>
        /// The height added to or removed from the window when the advanced section is toggled.
        /// </summary>
        int advancedGridSize = 153;
        public DeviceSettings()
        {
            // Set before InitializeComponent so XAML bindings without an explicit Source resolve
            // against App.Context. The pattern bindings below therefore name this window as
            // Source.
            DataContext = App.Context;
            InitializeComponent();
            PatternContentConverter PatternConverter = new PatternContentConverter();
            // Clearing first keeps the list from holding duplicates when the collection already
            // has items.
            SupportedPatterns.Clear();
            foreach (PATTERN p in Enum.GetValues(typeof(PATTERN)))
            {
                SupportedPatterns.Add(p);
            }
            // The converter receives IsPAM4 as its parameter, so the shown items are the converted
            // enum values and not the raw PATTERN members.
            cmbPattern.SetBinding(MLComboBox.ItemsSourceProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("SupportedPatterns"),
                Converter = PatternConverter,
                ConverterParameter = IsPAM4,
                Mode = BindingMode.TwoWay,
            });

            cmbPattern.SetBinding(MLComboBox.SelectedItemProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("selectedPattern"),
                Mode = BindingMode.TwoWay
            });
            // Uses the default binding mode, so the combo box text mirrors selectedPattern,
            // including "SSPRQ" set on Loaded.
            cmbPattern.SetBinding(MLComboBox.ComboboxTextProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("selectedPattern")
            });

            floatingPopup.PopupAlignment = PopupAlignment.BottomLeftOfAnchorElement;
            floatingPopup.IsMovable = true;
            floatingPopup.PopupProperties = new PopupProperties() { width = 130, height = 200 };

            // Subscribed once for the window's lifetime; each popup reports its choice through
            // these handlers, not through return values.
            EyeModeSelectionControl.OnChannelModeChange += DeviceSettings_OnChannelModeChange;
            LineRateSelectionControl.OnLineRateChange += DeviceSettings_OnLineRateChange;
        }

        private void DeviceSettings_OnChannelModeChange(SignalCodingEnum mode)
        {
            ChMode = mode;
            // NRZ shows the rate in Gbit/s; any other mode shows it in Gbaud/s.
            lbLinerate.LabelContent = ChMode == SignalCodingEnum.NRZ ? "Line Rate (Gbit/s)" : "Line Rate (Gbaud/s)";
            // Closes the shared popup once a mode is chosen. The line-rate handler does not close
            // it.
            MLPopupManager.getManager().ClosePopup(floatingPopup);
        }
        private void DeviceSettings_OnLineRateChange(double linerate)
        {
            LineRate = linerate;
            // Input frequency is the line rate × 1000 divided by the integer after '/' in the
            // divider item. Example: 26.5625 with "Rate/16" gives 1660.15625. A user-defined
            // frequency is never overwritten here, and nothing is computed while no divider is
            // selected.
            if (!IsUserDefinedInputFreq && cmbInputFreq.SelectedItem != null)
                App.Context.DSODevice.ConfigurationData.InputFrequency = LineRate * 1000 / int.Parse(cmbInputFreq.SelectedItem.ToString().Substring(cmbInputFreq.SelectedItem.ToString().IndexOf('/') + 1));
        }

        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            // A pattern must be selected here; "SSPRQ" maps to 65535 and any other text is parsed
            // as the length.
            App.Context.DefaultPatternLength = cmbPattern.SelectedItem.ToString() != "SSPRQ" ? int.Parse(cmbPattern.SelectedItem.ToString()) : 65535;
            // Checks the combo box text, not IsUserDefinedInputFreq; an empty entry shows a
            // message and returns before anything else is saved.
            if (cmbInputFreq.ComboboxText == "User-Defined")
            {
                if (tbUserDefinedInputFreq.TextBoxContent == string.Empty)
                {
                    MLMsgBox.Show("Please Enter the Value of Input Frequency");
                    return;
                }
                // Only emptiness is checked, so non-numeric text makes double.Parse throw.
                App.Context.DSODevice.ConfigurationData.InputFrequency = double.Parse(tbUserDefinedInputFreq.TextBoxContent);
            }

            // With the phase shifter, samplesPerBit takes the step count; with PLL it keeps its
            // earlier value.
            if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter == true)
                //Checking if PLL or PhaseShifter
            {
                App.Context.DSODevice.ConfigurationData.samplesPerBit = App.Context.DSODevice.ConfigurationData.PhaseShifterSteps;
            }
            OnOkClick?.Invoke(this, e);
        }

        private void sml_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only warns; the mouse event is not marked handled, so the click still reaches the
            // control.
            if (cmbPattern.SelectedItem == null)
            {
                MLMsgBox.Show("Error", "Please select a pattern");
            }
        }

        /// <summary>
        /// Returns the capture length implied by the current controls, or -1 when the accumulation
        /// box is empty or no pattern is selected. With the phase shifter it is pattern × steps ×
        /// accumulation, for example 127 × 4 × 8 = 4064; with PLL it is pattern × steps, for
        /// example 127 × 10 = 1270. It reads App.Context.DefaultPatternLength, so callers must
        /// update that first.
        /// </summary>
        private int CalValue()
        {
            if (txt_acc.TextBoxContent != "" && cmbPattern.SelectedItem != null)
            {
                if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter == true)
                {
                    return (App.Context.DefaultPatternLength * Convert.ToInt32(ntxtPhaseShifterSteps.Value) * Convert.ToInt32(txt_acc.TextBoxContent));
                }
                else
                {
                    return (App.Context.DefaultPatternLength * Convert.ToInt32(ntxtPhaseShifterSteps.Value));
                }
            }
            return -1;
        }

        /// <summary>
        /// A cleared selection carries no added item and changes nothing. The pattern length and
        /// the SSPRQ flag are updated before CalValue reads them.
        /// </summary>
        private void cmbPattern_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            App.Context.DefaultPatternLength = e.AddedItems[0].ToString() != "SSPRQ" ? int.Parse(e.AddedItems[0].ToString()) : 65535;
            App.Context.DefaultSSPRQ = (e.AddedItems[0].ToString() == "SSPRQ");
            int capture = CalValue();
            // Phase-shifter mode rebuilds the capture length from CalValue; PLL mode re-steps the
            // slider to the new pattern length.
            if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
            {
                if (capture != -1)
                {
                    sml.Value = capture;
                    // Stored only in this branch; in PLL mode the stored capture length is updated
                    // later by sml_LostFocus or sml_KeyDown.
                    App.Context.DefaultCaptureDataLength = (int)sml.Value;
                }
            }
            else
            {
                // Step and minimum both become one pattern length (65535 for SSPRQ), and the
                // current value is passed through Common.RoundValue with that length.
                sml.TickFrequency = Convert.ToDouble(e.AddedItems[0].ToString() == "SSPRQ" ? "65535" : e.AddedItems[0].ToString());
                sml.MinValue = Convert.ToDouble(e.AddedItems[0].ToString() == "SSPRQ" ? "65535" : e.AddedItems[0].ToString());
                sml.Value = Common.RoundValue(Convert.ToInt32(cmbPattern.SelectedItem.ToString() == "SSPRQ" ? "65535" : e.AddedItems[0].ToString()), sml.Value);

            }
        }

        /// <summary>
        /// Forces the 65535 length. cmbPattern may still be null if this fires while the XAML is
        /// loading, and then only DefaultPatternLength changes.
        /// </summary>
        private void tbtnSSPRQ_Checked(object sender, RoutedEventArgs e)
        {
            App.Context.DefaultPatternLength = 65535;
            if (cmbPattern != null)
            {
                cmbPattern.SelectedItem = App.Context.DefaultPatternLength.ToString();
                cmbPattern.IsEnabled = false;
                App.Context.DefaultSSPRQ = true;
            }
        }

        private void tbtnSSPRQ_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unlike the checked handler, this leaves DefaultPatternLength and the combo box
            // selection unchanged.
            cmbPattern.IsEnabled = true;
            App.Context.DefaultSSPRQ = false;
        }

        private void hlkMode_OnActionTriggered(object sender, EventArgs e)
        {
            floatingPopup.PopupContent = EyeModeSelectionControl;
            // Each label and the separator are painted white on the dark theme and black otherwise
            // before the popup is shown at the clicked element.
            EyeModeSelectionControl.lbl.Foreground = App.Context.UserSettings.Theme == Themes.Dark ? Brushes.White : Brushes.Black;
            EyeModeSelectionControl.sep.SeparatorColor = App.Context.UserSettings.Theme == Themes.Dark ? Brushes.White : Brushes.Black;
            EyeModeSelectionControl.nrzLbl.Foreground = App.Context.UserSettings.Theme == Themes.Dark ? Brushes.White : Brushes.Black;
            EyeModeSelectionControl.pam4lbl.Foreground = App.Context.UserSettings.Theme == Themes.Dark ? Brushes.White : Brushes.Black;
            MLPopupManager.getManager().ShowPopup(floatingPopup, sender);
        }

        private void cmbInputFreq_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection carries no added item and changes nothing.
            if (e.AddedItems.Count == 0)
                return;
            // "User-Defined" only sets the flag; InputFrequency is then taken from the text box
            // when OK is pressed.
            if (e.AddedItems[0].ToString() == "User-Defined")
            {
                IsUserDefinedInputFreq = true;
            }
            else
            {
                IsUserDefinedInputFreq = false;
                // Example: line rate 53.125 with "Rate/8" gives 53.125 × 1000 / 8 = 6640.625.
                App.Context.DSODevice.ConfigurationData.InputFrequency = LineRate * 1000 / int.Parse(e.AddedItems[0].ToString().Substring(e.AddedItems[0].ToString().IndexOf('/') + 1));
            }
        }

        private void txt_acc_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ntxtPhaseShifterSteps_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ntxtPhaseShifterSteps_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ntxtPhaseShifterSteps_OnValueChanged(object sender, double value)
        {
        }

        private void Ptb_Checked(object sender, RoutedEventArgs e)
        {
            // Sets only the SSPRQ flag; pattern length and combo box are left unchanged.
            App.Context.DefaultSSPRQ = true;
        }

        private void Ptb_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Context.DefaultSSPRQ = false;
        }

        private void txt_acc_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Snaps the typed capture length to whole pattern repeats and writes the derived step
        /// count back. In phase-shifter mode the unit is pattern × slices, and steps become the
        /// nearest power of two of roundValue / unit, capped at the box maximum. Example: pattern
        /// 127 with 8 slices gives a unit of 1016, and a rounded 4064 gives 4 steps. The capture
        /// length is then rebuilt by CalValue, so it equals pattern × steps (× accumulation); with
        /// the accumulation box empty the typed length is kept. A slice count of 0 makes the
        /// integer division throw.
        /// </summary>
        private void sml_LostFocus(object sender, RoutedEventArgs e)
        {

            if (cmbPattern.SelectedItem != null)
            {
                int pattern = cmbPattern.SelectedItem.ToString() == "SSPRQ" ? 65535 : Convert.ToInt32(cmbPattern.SelectedItem.ToString());
                int slices = App.Context.DSODevice.ConfigurationData.phaseShifterSlices;
                int roundValue;
                if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                {
                    roundValue = Common.RoundValue(pattern * slices, sml.Value);
                    int phaseShifterSteps = Common.ToNearestPowerOfTwo(roundValue / (pattern * slices));
                    ntxtPhaseShifterSteps.Value = phaseShifterSteps > ntxtPhaseShifterSteps.MaxValue ? ntxtPhaseShifterSteps.MaxValue : phaseShifterSteps;
                    int capture = CalValue();
                    // The -1 from CalValue (accumulation empty) leaves the capture length as it is.
                    if (capture != -1)
                        sml.Value = capture;
                }
                else
                {
                    // In PLL mode the step count is the rounded length divided by the pattern, an
                    // integer division. Example: pattern 127 and a rounded value of 1270 give 10
                    // steps, and CalValue then returns 1270.
                    roundValue = Common.RoundValue(pattern, sml.Value);
                    ntxtPhaseShifterSteps.Value = (roundValue / pattern);
                    int capture = CalValue();
                    if (capture != -1)
                        sml.Value = capture;
                }
                // The slider value is cast to int, so any fraction is dropped.
                App.Context.DefaultCaptureDataLength = (int)sml.Value;
            }

        }

        /// <summary>
        /// On Return this repeats the sml_LostFocus computation, so the two must change together.
        /// Without a selected pattern it shows an error, where sml_LostFocus does nothing.
        /// </summary>
        private void sml_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (cmbPattern.SelectedItem != null)
                {
                    int pattern = cmbPattern.SelectedItem.ToString() == "SSPRQ" ? 65535 : Convert.ToInt32(cmbPattern.SelectedItem.ToString());
                    int slices = App.Context.DSODevice.ConfigurationData.phaseShifterSlices;
                    int roundValue;
                    if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                    {
                        roundValue = Common.RoundValue(pattern * slices, sml.Value);
                        int phaseShifterSteps = Common.ToNearestPowerOfTwo(roundValue / (pattern * slices));
                        ntxtPhaseShifterSteps.Value = phaseShifterSteps > ntxtPhaseShifterSteps.MaxValue ? ntxtPhaseShifterSteps.MaxValue : phaseShifterSteps;
                        int capture = CalValue();
                        // The -1 from CalValue (accumulation empty) leaves the capture length as it is.
                        if (capture != -1)
                            sml.Value = capture;
                    }
                    else
                    {
                        roundValue = Common.RoundValue(pattern, sml.Value);
                        ntxtPhaseShifterSteps.Value = (roundValue / pattern);
                        int capture = CalValue();
                        if (capture != -1)
                            sml.Value = capture;
                    }
                    App.Context.DefaultCaptureDataLength = (int)sml.Value;
                }
                else
                {
                    MLMsgBox.Show("Error", "Please select a pattern");
                }
            }
        }

        private void PLL_RadioButtonChecked(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the phase-shifter area's layout space.
            PhaseShifterConf.Visibility = Visibility.Hidden;
            // Cleared before CalValue so it takes the pattern × steps branch.
            App.Context.DSODevice.ConfigurationData.UsePhaseShifter = false;
            // Removes the step limit that phase-shifter mode applies to the step count.
            ntxtPhaseShifterSteps.MaxValue = double.MaxValue;
            int capture = CalValue();
            // The -1 from CalValue (accumulation empty) leaves the capture length as it is.
            if (capture != -1)
                sml.Value = capture;
        }

        private void PhaseShifter_RadioButtonChecked(object sender, RoutedEventArgs e)
        {
        }

        private void lbl_linerate_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The line-rate control is swapped into the shared host and seeded with the current
            // rate, so it opens on the active value.
            floatingPopup.PopupContent = LineRateSelectionControl;
            LineRateSelectionControl.SelectedLineRate = LineRate;
            LineRateSelectionControl.lbl.Foreground = App.Context.UserSettings.Theme == Themes.Dark ? Brushes.White : Brushes.Black;
            LineRateSelectionControl.Sep.SeparatorColor = App.Context.UserSettings.Theme == Themes.Dark ? Brushes.White : Brushes.Black;
            MLPopupManager.getManager().ShowPopup(floatingPopup, sender);
            // Applied after ShowPopup with the current theme.
            floatingPopup.ChangeVisual(App.Context.UserSettings.Theme);
            // Recomputes InputFrequency from the current rate when the popup opens; a new choice
            // recomputes it again in DeviceSettings_OnLineRateChange.
            if (!IsUserDefinedInputFreq && cmbInputFreq.SelectedItem != null)
                App.Context.DSODevice.ConfigurationData.InputFrequency = LineRate * 1000 / int.Parse(cmbInputFreq.SelectedItem.ToString().Substring(cmbInputFreq.SelectedItem.ToString().IndexOf('/') + 1));
        }

        private void Electrical_RadioButtonChecked(object sender, RoutedEventArgs e)
        {
        }

        private void Optical_RadioButtonChecked(object sender, RoutedEventArgs e)
        {
        }

        private void btnShowHideAdvanced_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsAdvancedSettingsVisible = !IsAdvancedSettingsVisible;
            // Growing and shrinking by the same amount means an even number of toggles restores
            // the original height.
            Height += IsAdvancedSettingsVisible ? advancedGridSize : -advancedGridSize;
        }

        private void MLChromelessWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Copies the configured state into the controls; later handlers read these values
            // rather than the configuration.
            LineRate = App.Context.DSODevice.ConfigurationData.LineRate;
            // The SSPRQ flag wins over the configured length, so an SSPRQ session reopens with
            // SSPRQ selected.
            selectedPattern = App.Context.DefaultSSPRQ ? "SSPRQ" : App.Context.DSODevice.ConfigurationData.PatternLength.ToString();
            // Pattern length and flag are derived before the checkbox and radio buttons are set,
            // so handlers those trigger see current values.
            App.Context.DefaultPatternLength = selectedPattern != "SSPRQ" ? int.Parse(selectedPattern) : 65535;
            App.Context.DefaultSSPRQ = selectedPattern == "SSPRQ";
            lbLinerate.LabelContent = ChMode == SignalCodingEnum.NRZ ? "Line Rate (Gbit/s)" : "Line Rate (Gbaud/s)";
            Ptb.IsChecked = App.Context.DefaultSSPRQ ? true : false;
            lbOpticalElectrical.LabelForeground = Brushes.Black;
            ntxtPhaseShifterSteps.Value = App.Context.DSODevice.ConfigurationData.PhaseShifterSteps;
            // The accumulation box starts with the configured slice count, which becomes
            // CalValue's third factor in phase-shifter mode.
            txt_acc.TextBoxContent = App.Context.DSODevice.ConfigurationData.phaseShifterSlices.ToString();
            // Exactly one clock-source radio button is checked, matching UsePhaseShifter.
            if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter == true)
            {
                PhaseShifter.RadioButtonIsChecked = true;
            }
            else
            {
                PLL.RadioButtonIsChecked = true;
            }
        }
    }
}
