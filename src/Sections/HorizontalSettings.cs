/*
 * Provides the horizontal acquisition panel for the oscilloscope device: number of samples,
 * samples per symbol, accumulated waveforms, hardware averages and the PTB option. Until a
 * connection is reported, only enablement and label font sizes are bound. On connect it binds the
 * textboxes one-way to ConfigurationData and their visibility and enablement to DisplayConfig, and
 * starts listening for configuration changes. On disconnect it clears the value bindings. Enter,
 * focus loss and arrow clicks clamp a value, recompute the number of samples (pattern length ×
 * samples per symbol, × accumulated waveforms with the phase shifter on) and refresh the cross
 * limits between samples per symbol and hardware averages through App.Context.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for HorizontalSettings.xaml
    /// </summary>
    public partial class HorizontalSettings : UserControl
    {
        /// <summary>
        /// Both this field and userSettingsData are read from App.Context once, when the control is
        /// constructed.
        /// </summary>
        ControlsProperties controls = App.Context.Controls;
        /// <summary>
        /// Assigned on each connection; the key, focus and arrow handlers read the selected pattern
        /// text through it.
        /// </summary>
        MainController mainController;
        UserSettings userSettingsData = App.Context.UserSettings;

        public HorizontalSettings()
        {
            InitializeComponent();

            // The whole panel's enablement follows Controls.IsHorizontalSettingsEnabled; OneWay
            // means disabling the panel never writes back.
            this.SetBinding(UserControl.IsEnabledProperty, new Binding("IsHorizontalSettingsEnabled") { Source = App.Context.Controls, Mode = BindingMode.OneWay });

            // Device-data bindings cannot be made here because they need DSODevice state, so they
            // are created in the connection handler.
            App.Context.OnConnectionStatusChanged += Context_OnConnectionStatusChanged;

            // All four captions track the shared FontSize from the controls object.
            this.lbNumberOfSamples.SetBinding(ML.MLLabel.LabelFontSizeProperty, new Binding("FontSize") { Source = this.controls });
            lbSamplesPerSymbol.SetBinding(ML.MLLabel.LabelFontSizeProperty, new Binding("FontSize") { Source = this.controls });
            this.lbAccumulatedWaveform.SetBinding(ML.MLLabel.LabelFontSizeProperty, new Binding("FontSize") { Source = this.controls });
            this.lbNbOfHWAverages.SetBinding(ML.MLLabel.LabelFontSizeProperty, new Binding("FontSize") { Source = this.controls });
        }

        /// <summary>
        /// Sets up or tears down the device-dependent bindings; connected is the new status
        /// reported by App.Context.
        /// </summary>
        private void Context_OnConnectionStatusChanged(bool connected)
        {
            if (connected)
            {
                //watch the configuration properties
                App.Context.DSODevice.ConfigurationData.PropertyChanged += ConfigurationData_PropertyChanged;

                // Only for device ID 0x0FF0, both step fields are seeded from the rate ratio,
                // truncated by the int cast, e.g. AdcRate 80 and SignalRate 10 give 8 for both.
                if (App.Context.DSODevice.ConfigurationData.DeviceID == 0x0FF0)
                    App.Context.DSODevice.ConfigurationData.PhaseShifterSteps = App.Context.DSODevice.ConfigurationData.samplesPerBit = (int)(App.Context.DSODevice.ConfigurationData.AdcRate / App.Context.DSODevice.ConfigurationData.SignalRate);

                // Value bindings are OneWay, so editing a textbox changes only the control;
                // ConfigurationData keeps its value until something else applies it.
                this.ntbNumberOfSamples.SetBinding(ML.MLNumericTextbox.ConcreteValueProperty, new Binding("CaptureDataLength") { Source = App.Context.DSODevice.ConfigurationData, Mode = BindingMode.OneWay });
                // ReverseValueConverter makes the sample count editable only while the phase
                // shifter is off; the accumulated-waveform box below uses the flag directly and is
                // enabled only while it is on.
                this.ntbNumberOfSamples.SetBinding(ML.MLNumericTextbox.IsEnabledProperty, new Binding("UsePhaseShifter") { Source = App.Context.DSODevice.ConfigurationData, Mode = BindingMode.OneWay, Converter = App.Context.ReverseValueConverter });
                // Each grid's visibility and enablement come from the matching DisplayConfig
                // feature entry through the shared converters, so unsupported features are hidden
                // or greyed per device.
                this.grdNumberOfSamples.SetBinding(Grid.VisibilityProperty, new Binding("NumberOfSamples") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesVisConverter });
                this.grdNumberOfSamples.SetBinding(Grid.IsEnabledProperty, new Binding("NumberOfSamples") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesEnableConverter });

                this.ntbAccumulatedWaveform.SetBinding(ML.MLNumericTextbox.ConcreteValueProperty, new Binding("phaseShifterSlices") { Source = App.Context.DSODevice.ConfigurationData, Mode = BindingMode.OneWay });
                this.ntbAccumulatedWaveform.SetBinding(ML.MLNumericTextbox.IsEnabledProperty, new Binding("UsePhaseShifter") { Source = App.Context.DSODevice.ConfigurationData, Mode = BindingMode.OneWay });
                this.grdAccumulatedWaveform.SetBinding(Grid.VisibilityProperty, new Binding("AccumulatedWaveForms") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesVisConverter });
                this.grdAccumulatedWaveform.SetBinding(Grid.IsEnabledProperty, new Binding("AccumulatedWaveForms") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesEnableConverter });

                // The source path is picked once, at connection time, from UsePhaseShifter; a
                // later change of that flag does not switch the path here.
                this.ntbSamplesPerSymbol.SetBinding(ML.MLNumericTextbox.ConcreteValueProperty, new Binding(App.Context.DSODevice.ConfigurationData.UsePhaseShifter ? "PhaseShifterSteps" : "samplesPerBit") { Source = App.Context.DSODevice.ConfigurationData, Mode = BindingMode.OneWay });
                // Max values come from App.Context.Controls, which UpdateHardwareAveragesLimit and
                // UpdateSamplesPerSymbolLimit adjust from the handlers below.
                this.ntbSamplesPerSymbol.SetBinding(ML.MLNumericTextbox.MaxValueProperty, new Binding("MaxSamplesPerSymbol") { Source = App.Context.Controls });
                this.grdSamplesPerSymbol.SetBinding(Grid.VisibilityProperty, new Binding("SamplesPerSymbol") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesVisConverter });
                this.grdSamplesPerSymbol.SetBinding(Grid.IsEnabledProperty, new Binding("SamplesPerSymbol") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesEnableConverter });

                this.ntbNbOfHWAverages.SetBinding(ML.MLNumericTextbox.ConcreteValueProperty, new Binding("HardwareAverages") { Source = App.Context.DSODevice.ConfigurationData, Mode = BindingMode.OneWay });
                this.ntbNbOfHWAverages.SetBinding(ML.MLNumericTextbox.MaxValueProperty, new Binding("MaxHardwareAverages") { Source = App.Context.Controls });
                this.grdNbOfHWAverages.SetBinding(Grid.VisibilityProperty, new Binding("HardwareAveraging") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesVisConverter });
                this.grdNbOfHWAverages.SetBinding(Grid.IsEnabledProperty, new Binding("HardwareAveraging") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesEnableConverter });

                this.chkbxPTB.SetBinding(ML.MLCheckBox.IsCheckedProperty, new Binding("PTBEnabled") { Source = App.Context.DSODevice.ConfigurationData, Mode = BindingMode.OneWay });
                this.grdPTB.SetBinding(Grid.VisibilityProperty, new Binding("PTB") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesVisConverter });
                this.grdPTB.SetBinding(Grid.IsEnabledProperty, new Binding("PTB") { Source = App.Context.DSODevice.DisplayConfig, Mode = BindingMode.OneWay, Converter = App.Context.DeviceFeaturesEnableConverter });
                // The PTB frequency box follows the checkbox itself rather than the device data,
                // so unticking it hides the frequency immediately.
                this.tbPTBFrequency.SetBinding(ML.MLTextBox.VisibilityProperty, new Binding("IsChecked") { Source = this.chkbxPTB, Mode = BindingMode.OneWay, Converter = App.Context.VisibilityToHiddenConverter });
                this.tbPTBFrequency.SetBinding(ML.MLTextBox.TextBoxContentProperty, new Binding("PTBFrequency") { Source = App.Context.DSODevice.ConfigurationData, Mode = BindingMode.OneWay });
                // mainController stays null until the first connection, and UpdateNumberOfSamples falls back
                // to ConfigurationData.PatternLength while it is.
                mainController = MainController.GetManager();
            }
            else
            {
                // Only the ConcreteValue bindings are removed; visibility, enablement and
                // max-value bindings stay attached while disconnected.
                BindingOperations.ClearBinding(this.ntbNumberOfSamples, ML.MLNumericTextbox.ConcreteValueProperty);
                BindingOperations.ClearBinding(this.ntbAccumulatedWaveform, ML.MLNumericTextbox.ConcreteValueProperty);
                BindingOperations.ClearBinding(this.ntbSamplesPerSymbol, ML.MLNumericTextbox.ConcreteValueProperty);
                BindingOperations.ClearBinding(this.ntbNbOfHWAverages, ML.MLNumericTextbox.ConcreteValueProperty);
            }
        }

        /// <summary>
        /// Keeps the textboxes consistent when the device configuration changes underneath them.
        /// </summary>
        private void ConfigurationData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "PatternLength":
                    // Reached when PatternLength changes. It re-runs the current samples per
                    // symbol through UpdateNumberOfSteps, which clamps it and recomputes the
                    // sample count, then adjusts the sample-count box to the new pattern.
                    int patternLength = App.Context.DSODevice.ConfigurationData.PatternLength;
                    bool isSSPRQ = App.Context.DSODevice.ConfigurationData.IsSSPRQ;

                    //update min value and the value, based on pattern match
                    UpdateNumberOfSteps(ntbSamplesPerSymbol, (long)ntbSamplesPerSymbol.Value);
                    // The sample-count spinner then steps by the pattern length, cannot go below
                    // it, and its current value is passed through Common.RoundValue with the new
                    // length.
                    ntbNumberOfSamples.TickFrequency = patternLength;
                    ntbNumberOfSamples.MinValue = patternLength;
                    ntbNumberOfSamples.Value = Common.RoundValue(patternLength, ntbNumberOfSamples.Value);
                    break;
                case "AdcRate":
                case "SignalRate":
                    // Mirrors the connection-time seeding so the displayed samples per symbol
                    // follows rate changes on the 0x0FF0 device, e.g. AdcRate 100 and SignalRate
                    // 30 show 3.
                    if (App.Context.DSODevice.ConfigurationData.DeviceID == 0x0FF0)
                        ntbSamplesPerSymbol.Value = (int)(App.Context.DSODevice.ConfigurationData.AdcRate / App.Context.DSODevice.ConfigurationData.SignalRate);
                    break;
            }
        }

        /// <summary>
        /// Recomputes the displayed sample count from the pattern length and the current textbox
        /// values.
        /// </summary>
        public void UpdateNumberOfSamples()
        {
            double nbOfSamples;
            int patternLength;

            if (mainController != null)
            {
                // An empty pattern selection leaves the sample count unchanged.
                if (mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText == "")
                    return;

                var valueStr = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText;
                // The text SSPRQ is mapped to 65535; any other text is parsed as an integer.
                patternLength = valueStr == "SSPRQ" ? 65535 : int.Parse(valueStr);
            }
            else
            {
                patternLength = App.Context.DSODevice.ConfigurationData.PatternLength;
            }

            // The int cast drops any fraction of the textbox value. Example: pattern 127 and 16
            // samples per symbol give 2032, or 8128 with the phase shifter on and 4 accumulated
            // waveforms.
            nbOfSamples = patternLength * (int)ntbSamplesPerSymbol.Value;
            if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                ntbNumberOfSamples.Value = nbOfSamples * (int)ntbAccumulatedWaveform.Value;
            else
                ntbNumberOfSamples.Value = nbOfSamples;
        }

        /// <summary>
        /// Same formula as the overload above, but with caller-supplied pattern length and samples
        /// per symbol instead of the pattern combobox and textbox.
        /// </summary>
        public void UpdateNumberOfSamples(int patternLength, int samplesPerSymbol)
        {
            double nbOfSamples = patternLength * samplesPerSymbol;
            if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                ntbNumberOfSamples.Value = nbOfSamples * (int)ntbAccumulatedWaveform.Value;
            else
                ntbNumberOfSamples.Value = nbOfSamples;
        }

        /// <summary>
        /// Sets samples per symbol, capped at the textbox MaxValue, and always recomputes the
        /// sample count afterwards; steps larger than the cap are replaced by the cap.
        /// </summary>
        public void UpdateNumberOfSteps(object sender, Int64 steps)
        {
            if (steps > ntbSamplesPerSymbol.MaxValue)
            {
                // The tooltip is shown on the sender only when it is a numeric textbox, which may
                // be the sample-count box when the value came from GetRoundedNumberOfSamples.
                if (sender is ML.MLNumericTextbox)
                {
                    ((ML.MLNumericTextbox)sender).ShowToolTip("The entered value exceeds the limit for this configurations", 3000);
                }
                ntbSamplesPerSymbol.Value = ntbSamplesPerSymbol.MaxValue;
            }
            else
            {
                ntbSamplesPerSymbol.Value = steps;
            }
            UpdateNumberOfSamples();
        }

        /// <summary>
        /// Caps the hardware average count the same way; the textbox MaxValue is bound to
        /// Controls.MaxHardwareAverages at connection time, which is the value written on overflow.
        /// </summary>
        public void UpdateNumberOfHardwareAverages(object sender, int nbOfAverages)
        {
            if (nbOfAverages > ntbNbOfHWAverages.MaxValue)
            {
                if (sender is ML.MLNumericTextbox)
                {
                    ((ML.MLNumericTextbox)sender).ShowToolTip("The entered value exceeds the limit for this configurations", 3000);
                }
                ntbNbOfHWAverages.Value = App.Context.Controls.MaxHardwareAverages;
            }
            else
            {
                ntbNbOfHWAverages.Value = nbOfAverages;
            }
        }

        #region Numeric TextBox UpDown Events
        /// <summary>
        /// Enter on the sample count converts the typed total back into samples per symbol.
        /// </summary>
        private void ntbNumberOfSamples_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)//Enter
            {
                GetRoundedNumberOfSamples();
            }
        }

        /// <summary>
        /// Derives samples per symbol from the typed sample count; the count itself is then
        /// rewritten by UpdateNumberOfSteps, so it lands on pattern × steps (× slices).
        /// </summary>
        private void GetRoundedNumberOfSamples()
        {
            int patternLength = App.Context.DSODevice.ConfigurationData.PatternLength;
            int accumulatedWaveForms = App.Context.DSODevice.ConfigurationData.phaseShifterSlices;
            int nbOfSamples;

            if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
            {
                // With the phase shifter, the value is rounded against pattern × slices and the
                // integer quotient goes through Common.ToNearestPowerOfTwo, capped at
                // MaxAllowedSteps. Example: pattern 127, 4 slices and a rounded total of 8128 give
                // 8128 / 508 = 16 steps.
                nbOfSamples = Common.RoundValue(patternLength * accumulatedWaveForms, ntbNumberOfSamples.Value);
                var nextPowerOfTwo = Common.ToNearestPowerOfTwo(nbOfSamples / (patternLength * accumulatedWaveForms));
                if (nextPowerOfTwo > userSettingsData.MaxAllowedSteps)
                    nextPowerOfTwo = userSettingsData.MaxAllowedSteps;
                UpdateNumberOfSteps(ntbNumberOfSamples, nextPowerOfTwo);
            }
            else
            {
                // Without it, the total is rounded against the pattern length and capped at
                // MaxNumberOfSamples, and integer division gives the steps, e.g. 1000 / 127 = 7.
                nbOfSamples = Common.RoundValue(patternLength, ntbNumberOfSamples.Value);
                if (nbOfSamples > App.Context.DSODevice.ConfigurationData.MaxNumberOfSamples)
                    nbOfSamples = App.Context.DSODevice.ConfigurationData.MaxNumberOfSamples;
                UpdateNumberOfSteps(ntbNumberOfSamples, nbOfSamples / patternLength);
            }
        }

        /// <summary>
        /// Order matters: samples per symbol is clamped first, so the hardware-average limit is
        /// computed from the clamped value before the averages are re-clamped against it.
        /// </summary>
        private void ntbSamplesPerSymbol_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)//Enter
            {
                UpdateNumberOfSteps(ntbSamplesPerSymbol, (Int64)ntbSamplesPerSymbol.Value);

                int patternLength = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText) : 65535;
                App.Context.UpdateHardwareAveragesLimit(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternLength, (Int64)ntbSamplesPerSymbol.Value);
                mainController.HorizontalSettingsPanelObj.UpdateNumberOfHardwareAverages(ntbNbOfHWAverages, (int)ntbNbOfHWAverages.Value);
            }
        }

        /// <summary>
        /// Accumulated waveforms are passed through Common.ToNearestPowerOfTwo before the sample
        /// count is recomputed.
        /// </summary>
        private void ntbAccumulatedWaveform_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)//Enter
            {
                ntbAccumulatedWaveform.Value = Common.ToNearestPowerOfTwo((int)ntbAccumulatedWaveform.Value);
                UpdateNumberOfSamples();
            }
        }

        /// <summary>
        /// Mirror of the samples-per-symbol handler: clamp averages, recompute the
        /// samples-per-symbol limit from them, then re-clamp samples per symbol, which also
        /// recomputes the sample count.
        /// </summary>
        private void ntbNbOfHWAverages_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)//Enter
            {
                UpdateNumberOfHardwareAverages(ntbNbOfHWAverages, (int)ntbNbOfHWAverages.Value);

                int patternLength = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText) : 65535;
                App.Context.UpdateSamplesPerSymbolLimit(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternLength, (int)ntbNbOfHWAverages.Value);
                mainController.HorizontalSettingsPanelObj.UpdateNumberOfSteps(ntbSamplesPerSymbol, (Int64)ntbSamplesPerSymbol.Value);
            }
        }

        /// <summary>
        /// Focus-loss handlers act only when the box differs from the device value, so tabbing
        /// through without editing changes nothing.
        /// </summary>
        private void ntbNumberOfSamples_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ntbNumberOfSamples.Value != App.Context.DSODevice.ConfigurationData.CaptureDataLength)
            {
                GetRoundedNumberOfSamples();
            }
        }

        private void ntbSamplesPerSymbol_LostFocus(object sender, RoutedEventArgs e)
        {
            // The comparison uses PhaseShifterSteps or samplesPerBit depending on the current
            // UsePhaseShifter flag.
            if (ntbSamplesPerSymbol.Value != (App.Context.DSODevice.ConfigurationData.UsePhaseShifter ? App.Context.DSODevice.ConfigurationData.PhaseShifterSteps : App.Context.DSODevice.ConfigurationData.samplesPerBit))
            {
                UpdateNumberOfSteps(ntbSamplesPerSymbol, (Int64)ntbSamplesPerSymbol.Value);

                int patternLength = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText) : 65535;
                App.Context.UpdateHardwareAveragesLimit(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternLength, (Int64)ntbSamplesPerSymbol.Value);
                mainController.HorizontalSettingsPanelObj.UpdateNumberOfHardwareAverages(ntbNbOfHWAverages, (int)ntbNbOfHWAverages.Value);
            }
        }

        private void ntbAccumulatedWaveform_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ntbAccumulatedWaveform.Value != App.Context.DSODevice.ConfigurationData.phaseShifterSlices)
            {
                ntbAccumulatedWaveform.Value = Common.ToNearestPowerOfTwo((int)ntbAccumulatedWaveform.Value);
                UpdateNumberOfSamples();
            }
        }

        private void ntbNbOfHWAverages_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ntbNbOfHWAverages.Value != App.Context.DSODevice.ConfigurationData.HardwareAverages)
            {
                UpdateNumberOfHardwareAverages(ntbNbOfHWAverages, (int)ntbNbOfHWAverages.Value);

                int patternLength = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText) : 65535;
                App.Context.UpdateSamplesPerSymbolLimit(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternLength, (int)ntbNbOfHWAverages.Value);
                mainController.HorizontalSettingsPanelObj.UpdateNumberOfSteps(ntbSamplesPerSymbol, (Int64)ntbSamplesPerSymbol.Value);
            }
        }

        /// <summary>
        /// These value-change handlers only reveal Apply/Cancel; because the bindings are OneWay,
        /// nothing here writes to ConfigurationData.
        /// </summary>
        private void ntbNumberOfSamples_OnValueChanged(object sender, double value)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        private void NtbSamplesPerSymbol_OnValueChanged(object sender, double value)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        private void ntbAccumulatedWaveform_OnValueChanged(object sender, double value)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        private void ntbNbOfHWAverages_OnValueChanged(object sender, double value)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        /// <summary>
        /// Rounds the stepped value up to a power of two via log2: 5 gives ceil(2.32) = 3, so 8; an
        /// exact power such as 8 stays 8.
        /// </summary>
        private void ntbAccumulatedWaveform_OnArrowUpClicked(object sender, double value)
        {
            ntbAccumulatedWaveform.Value = Math.Pow(2, Math.Ceiling(Math.Log(value) / Math.Log(2)));
            UpdateNumberOfSamples();
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        private void ntbAccumulatedWaveform_OnArrowDownClicked(object sender, double value)
        {
            // Rounds down instead: 5 gives floor(2.32) = 2, so 4.
            ntbAccumulatedWaveform.Value = Math.Pow(2, Math.Floor(Math.Log(value) / Math.Log(2)));
            UpdateNumberOfSamples();
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        /// <summary>
        /// The samples-per-symbol arrows neither clamp the value nor recompute the sample count;
        /// they only refresh the hardware-average limit and re-clamp the averages through the main
        /// controller's horizontal settings panel.
        /// </summary>
        private void ntbSamplesPerSymbol_OnArrowDownClicked(object sender, double value)
        {
            int patternLength = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText) : 65535;
            App.Context.UpdateHardwareAveragesLimit(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternLength, (Int64)ntbSamplesPerSymbol.Value);
            mainController.HorizontalSettingsPanelObj.UpdateNumberOfHardwareAverages(ntbNbOfHWAverages, (int)ntbNbOfHWAverages.Value);
        }

        private void ntbSamplesPerSymbol_OnArrowUpClicked(object sender, double value)
        {
            int patternLength = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText) : 65535;
            App.Context.UpdateHardwareAveragesLimit(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternLength, (Int64)ntbSamplesPerSymbol.Value);
            mainController.HorizontalSettingsPanelObj.UpdateNumberOfHardwareAverages(ntbNbOfHWAverages, (int)ntbNbOfHWAverages.Value);
        }

        /// <summary>
        /// The averages arrows refresh the samples-per-symbol limit, then re-apply samples per
        /// symbol through UpdateNumberOfSteps, which clamps it and recomputes the sample count.
        /// </summary>
        private void ntbNbOfHWAverages_OnArrowDownClicked(object sender, double value)
        {
            int patternLength = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText) : 65535;
            App.Context.UpdateSamplesPerSymbolLimit(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternLength, (int)ntbNbOfHWAverages.Value);
            mainController.HorizontalSettingsPanelObj.UpdateNumberOfSteps(ntbSamplesPerSymbol, (Int64)ntbSamplesPerSymbol.Value);
        }

        private void ntbNbOfHWAverages_OnArrowUpClicked(object sender, double value)
        {
            int patternLength = mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(mainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.ComboboxText) : 65535;
            App.Context.UpdateSamplesPerSymbolLimit(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternLength, (int)ntbNbOfHWAverages.Value);
            mainController.HorizontalSettingsPanelObj.UpdateNumberOfSteps(ntbSamplesPerSymbol, (Int64)ntbSamplesPerSymbol.Value);
        }
        #endregion

        /// <summary>
        /// Toggling PTB or typing a PTB frequency only reveals Apply/Cancel, like the numeric
        /// value-change handlers.
        /// </summary>
        private void chkbxPTB_OnCheckChanged(bool isChecked)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        private void tbPTBFrequency_OnTextChange(object sender, TextChangedEventArgs e)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }
    }
}
