/*
 * Drives the device configuration panel of a WPF oscilloscope window, covering line rate, pattern,
 * input frequency and divider, ADC and signal rates, enabled channels, capture mode and the
 * run/pause button. At construction it binds to the shared App.Context and its UserSettings. When
 * a device connects it binds the controls to that device's ConfigurationData and DisplayConfig; on
 * disconnect it clears the combo bindings and blanks the text boxes. Each user edit reveals the
 * Apply/Cancel buttons and keeps input frequency and divider consistent through frequency = line
 * rate × 1000 / divider. ApplyChanges validates the text, copies it into ConfigurationData, turns
 * off measurements that no longer fit the channels or signal coding, runs Configure off the UI
 * thread and records the result in device history, while Cancel rebinds the controls to the stored
 * configuration.
 */
using DSOGen3.Converters;
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;

namespace DSOGen3.Sections
{
    public partial class ConfigSettings : UserControl, IMLVisual
    {
        /// <summary>
        /// Delegate types for the events this control raises. GraphEventHandler returns a Task so
        /// OnRun and OnPause handlers may be async, but InvokeRunButton calls them without
        /// awaiting, so their work finishes after it returns.
        /// </summary>
        public delegate void TurnOffMeasurementsEventHandler(List<UCMeasurement> measurementsList);
        public delegate void OnThemeChangedEventHandler(MLThemes.Themes theme);
        public delegate Task GraphEventHandler();
        public delegate void MenuItemEventHandler(MenuItem menuItem, RoutedEventArgs e);
        public delegate void PatternChangeEventHandler(PATTERN pattern);

        #region dependency properties
        /// <summary>
        /// IP, WaveformsNumber and PhaseShifterSteps are registered without metadata, so they start
        /// at their type defaults (null and 0 respectively).
        /// </summary>
        public static readonly DependencyProperty IPProperty = DependencyProperty.Register("IP", typeof(string), typeof(ConfigSettings));

        /// <summary>
        /// LineRate starts at 25.0 and InputFrequency at 0.0 until a binding or caller sets them.
        /// </summary>
        public static readonly DependencyProperty LineRateProperty = DependencyProperty.Register("LineRate", typeof(double), typeof(ConfigSettings),
            new PropertyMetadata(25.0));

        public static readonly DependencyProperty InputFrequencyProperty = DependencyProperty.Register("InputFrequency", typeof(double), typeof(ConfigSettings),
            new PropertyMetadata(0.0));

        /// <summary>
        /// The default collection given in the metadata is a single instance that every
        /// ConfigSettings shares unless a value is set; the constructor clears it and refills it
        /// with every PATTERN value.
        /// </summary>
        public static readonly DependencyProperty SupportedPatternsProperty = DependencyProperty.Register("SupportedPatterns", typeof(ObservableCollection<PATTERN>),
            typeof(ConfigSettings), new PropertyMetadata(new ObservableCollection<PATTERN>()));

        public static readonly DependencyProperty WaveformsNumberProperty = DependencyProperty.Register("WaveformsNumber", typeof(int), typeof(ConfigSettings));

        public static readonly DependencyProperty PhaseShifterStepsProperty = DependencyProperty.Register("PhaseShifterSteps", typeof(int), typeof(ConfigSettings));

        /// <summary>
        /// Each Enable* flag defaults to true, so its feature starts enabled until a caller or
        /// binding turns it off.
        /// </summary>
        public static readonly DependencyProperty EnableInputFrequencyProperty = DependencyProperty.Register("EnableInputFrequency", typeof(bool),
            typeof(ConfigSettings), new PropertyMetadata(true));

        public static readonly DependencyProperty EnableLineRateProperty = DependencyProperty.Register("EnableLineRate", typeof(bool),
            typeof(ConfigSettings), new PropertyMetadata(true));

        public static readonly DependencyProperty EnableSignalModeSelectionProperty = DependencyProperty.Register("EnableSignalModeSelection", typeof(bool),
            typeof(ConfigSettings), new PropertyMetadata(true));

        public static readonly DependencyProperty EnablePatternSelectionProperty = DependencyProperty.Register("EnablePatternSelection", typeof(bool),
            typeof(ConfigSettings), new PropertyMetadata(true));

        public static readonly DependencyProperty EnablePhaseShifterStepsProperty = DependencyProperty.Register("EnablePhaseShifterSteps", typeof(bool),
            typeof(ConfigSettings), new PropertyMetadata(true));

        public string IP
        {
            get { return (string)GetValue(IPProperty); }
            set { SetValue(IPProperty, value); }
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

        public int WaveformsNumber
        {
            get { return (int)GetValue(WaveformsNumberProperty); }
            set { SetValue(WaveformsNumberProperty, value); }
        }

        public int PhaseShifterSteps
        {
            get { return (int)GetValue(PhaseShifterStepsProperty); }
            set { SetValue(PhaseShifterStepsProperty, value); }
        }

        public bool EnableInputFrequency
        {
            get { return (bool)GetValue(EnableInputFrequencyProperty); }
            set { SetValue(EnableInputFrequencyProperty, value); }
        }

        public bool EnableLineRate
        {
            get { return (bool)GetValue(EnableLineRateProperty); }
            set { SetValue(EnableLineRateProperty, value); }
        }

        public bool EnableSignalModeSelection
        {
            get { return (bool)GetValue(EnableSignalModeSelectionProperty); }
            set { SetValue(EnableSignalModeSelectionProperty, value); }
        }

        public bool EnablePatternSelection
        {
            get { return (bool)GetValue(EnablePatternSelectionProperty); }
            set { SetValue(EnablePatternSelectionProperty, value); }
        }

        public bool EnablePhaseShifterSteps
        {
            get { return (bool)GetValue(EnablePhaseShifterStepsProperty); }
            set { SetValue(EnablePhaseShifterStepsProperty, value); }
        }

        private bool IsPAM4 => false;
        #endregion

        #region local variables
        /// <summary>
        /// One ChannelSelectorItem per device channel, rebuilt on each connection. The same
        /// instance is set once as lstEnabledChannels' DataContext, so Clear and Add refresh the
        /// list without rebinding.
        /// </summary>
        private ObservableCollection<ChannelSelectorItem> ocEnabledChannels = new ObservableCollection<ChannelSelectorItem>();
        /// <summary>
        /// The same UserSettings object as App.Context.UserSettings, captured at construction; it
        /// holds CaptureMode and the Next/LastRunMode pair that drive the run button.
        /// </summary>
        private UserSettings userSettingsData;
        /// <summary>
        /// Set in UserControl_Loaded. Cancel, Apply and InvokeRunButton paths that touch the
        /// horizontal settings panel or property grid depend on Loaded having run first.
        /// </summary>
        MainController mainController;
        #endregion
        public UserSettings UserSettingsData => userSettingsData;

        /// <summary>
        /// Exposes the split run button so other code can reach it directly.
        /// </summary>
        public SplitButtonAdv BtnRun => btnRun;

        /// <summary>
        /// Raised only when a theme menu item actually switches the current theme.
        /// </summary>
        public event OnThemeChangedEventHandler OnThemeChanged;

        /// <summary>
        /// DataContext is assigned before InitializeComponent so markup bindings already see
        /// App.Context when they are created.
        /// </summary>
        public ConfigSettings()
        {
            DataContext = App.Context;
            InitializeComponent();
            // Initial mode icon, shown until SignalCoding changes or the connection handler binds
            // it to the device's signal coding.
            hlkMode.ImagePath = "/Images/Dark/NRZIconW.png";
            // Both subscriptions stay in place for the life of the control; the connection handler
            // is where all device-dependent bindings are made.
            userSettingsData = App.Context.UserSettings;
            userSettingsData.PropertyChanged += UserSettingsData_PropertyChanged;
            App.Context.OnConnectionStatusChanged += Context_OnConnectionStatusChanged;
            // Clears and then lists every PATTERN enum value, so repeated construction does not
            // duplicate entries in the shared default collection.
            this.SupportedPatterns.Clear();
            // The PTB toggle is shown only when a device already exists at construction and its
            // configuration reports HasPTB; otherwise it keeps the visibility set in markup.
            if (App.Context.DSODevice != null && App.Context.DSODevice.ConfigurationData.HasPTB)
            {
                Ptb.Visibility = Visibility.Visible;
            }
            foreach (var item in Enum.GetValues(typeof(PATTERN)))
            {
                SupportedPatterns.Add((PATTERN)item);
            }
            // The run button icon follows Controls.PlayPauseImage, which InvokeRunButton swaps
            // between play and pause images.
            btnRun.SetBinding(DropDownButtonAdv.SmallIconProperty, new System.Windows.Data.Binding("PlayPauseImage")
            {
                Source = App.Context.Controls
            });

            // The run button label is the current CaptureMode, passed through the capture-mode
            // converter.
            btnRun.SetBinding(DropDownButtonAdv.LabelProperty, new System.Windows.Data.Binding("CaptureMode")
            {
                Source = userSettingsData,
                Converter = App.Context.CaptureModeConverter
            });

            // The drop-down lists this control's DropDownItems (Single and Continuous), and
            // DropDownMenuItem_Click parses the clicked header back into CaptureMode.
            ddmgRun.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("DropDownItems")
            {
                Source = this,
            });

            // Binding through DataContext lets lstEnabledChannels show whatever the connection
            // handler puts into ocEnabledChannels.
            lstEnabledChannels.DataContext = ocEnabledChannels;

            // Listened to only for IsUserDefinedInputFreqReadOnly, to dim the frequency boxes.
            App.Context.Controls.PropertyChanged += Controls_PropertyChanged;
        }

        /// <summary>
        /// Only SignalCoding changes are handled; the icon path comes from
        /// App.Context.GetSignalCodingIcon for the new coding.
        /// </summary>
        private void UserSettingsData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SignalCoding")
                hlkMode.ImagePath = App.Context.GetSignalCodingIcon(App.Context.UserSettings.SignalCoding);
        }

        /// <summary>
        /// On connect, DSODevice must already be set, because every branch below reads its
        /// ConfigurationData or DisplayConfig without a null check.
        /// </summary>
        private void Context_OnConnectionStatusChanged(bool connected)
        { 
            if (connected)
            {
                // The divider box accepts 32-bit unsigned values when the device uses a phase
                // shifter and 16-bit otherwise; ApplyChanges sets the same rule again after each
                // apply.
                App.Context.Controls.InputFrequencyDividerType = App.Context.DSODevice.ConfigurationData.UsePhaseShifter ? ML.MLTextBox.Validation.UI32 : ML.MLTextBox.Validation.UI16;
                // Vertical settings stay disabled while the session simulates from a file.
                App.Context.Controls.IsVerticalSettingsEnabled = !App.Context.Controls.IsSimulatingFromFile;
                // Each group's Visibility and IsEnabled come from the same DisplayConfig feature
                // flag, through the feature-visibility and feature-enable converters respectively.
                hlkEnabledChannels.SetBinding(System.Windows.Controls.ContentControl.VisibilityProperty, new System.Windows.Data.Binding("ChannelSelector")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesVisConverter
                });

                hlkMode.SetBinding(MLHyperLink.ImagePathProperty, new System.Windows.Data.Binding("SignalCoding")
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                    Converter = App.Context.SignalCodingConverter,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

                chkbxPNQDoubled.SetBinding(MLCheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IsPNQDoubled")
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                    Mode = BindingMode.OneWay
                });
                
                // The rate list here is the non-CDR one; UpdateSettingsBasedOnCDR replaces this
                // binding with AvailableRatesCDR when CDR is on.
                cmbLineRate.SetBinding(MLComboBox.ItemsSourceProperty, new System.Windows.Data.Binding("AvailableRates")
                {
                    Source = App.Context,

                });
                
                // Selection tracks ConfigurationData.LineRate, and the PropertyChanged trigger
                // pushes any write-back at once instead of on focus loss.
                cmbLineRate.SetBinding(MLComboBox.SelectedItemProperty, new System.Windows.Data.Binding("LineRate")
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

                // Line rate, pattern, input frequency, mode link and both frequency boxes share
                // Controls.IsDeviceSettingsEnabled, so one flag locks all device editing.
                cmbLineRate.SetBinding(MLComboBox.IsEnabledProperty, new System.Windows.Data.Binding("IsDeviceSettingsEnabled")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });
                
                grdLineRate.SetBinding(Grid.VisibilityProperty, new System.Windows.Data.Binding("LineRate")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesVisConverter
                });

                grdLineRate.SetBinding(Grid.IsEnabledProperty, new System.Windows.Data.Binding("LineRate")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesEnableConverter
                });
                
                grdPattern.SetBinding(Grid.VisibilityProperty, new System.Windows.Data.Binding("Pattern")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesVisConverter
                });

                grdPattern.SetBinding(Grid.IsEnabledProperty, new System.Windows.Data.Binding("Pattern")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesEnableConverter
                });
                
                grdADCRate.SetBinding(Grid.VisibilityProperty, new System.Windows.Data.Binding("AdcRate")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesVisConverter
                });

                grdADCRate.SetBinding(Grid.IsEnabledProperty, new System.Windows.Data.Binding("AdcRate")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesEnableConverter
                });

                // ADC and signal rates are shown one-way; ApplyChanges parses the box text back
                // into ConfigurationData.
                txtbxADCRate.SetBinding(MLTextBox.TextBoxContentProperty, new System.Windows.Data.Binding("AdcRate")
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                    Mode = BindingMode.OneWay
                });

                txtbxSignalRate.SetBinding(MLTextBox.TextBoxContentProperty, new System.Windows.Data.Binding("SignalRate")
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                    Mode = BindingMode.OneWay
                });
                
                grdSignalRate.SetBinding(Grid.VisibilityProperty, new System.Windows.Data.Binding("SignalRate")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesVisConverter
                });

                grdSignalRate.SetBinding(Grid.IsEnabledProperty, new System.Windows.Data.Binding("SignalRate")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesEnableConverter
                });

                grdInputFreq.SetBinding(Grid.VisibilityProperty, new System.Windows.Data.Binding("InputFrequency")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesVisConverter
                });

                grdInputFreq.SetBinding(Grid.IsEnabledProperty, new System.Windows.Data.Binding("InputFrequency")
                {
                    Source = App.Context.DSODevice.DisplayConfig,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.DeviceFeaturesEnableConverter
                });
                
                // Items come from App.Context.SupportedPatterns through the pattern converter, not
                // from this control's SupportedPatterns property.
                cmbPattern.SetBinding(MLComboBox.ItemsSourceProperty, new System.Windows.Data.Binding("SupportedPatterns")
                {
                    Source = App.Context,
                    Converter = App.Context.PatternModeConverter
                });

                // The pattern text follows ConfigurationData.PatternLength; a remembered SSPRQ
                // choice replaces that text further down.
                cmbPattern.SetBinding(MLComboBox.ComboboxTextProperty, new System.Windows.Data.Binding("PatternLength")
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                });

                cmbPattern.SetBinding(MLComboBox.IsEnabledProperty, new System.Windows.Data.Binding("IsDeviceSettingsEnabled")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });

                cmbInputFreq.SetBinding(MLComboBox.ItemsSourceProperty, new System.Windows.Data.Binding("AvailableInputFrequencies")
                {
                    Source = App.Context,
                });

                // The selected preset is derived one-way from the numeric InputFrequency through
                // InputFreqConverter, so choosing a preset changes the boxes, not
                // ConfigurationData, until Apply.
                cmbInputFreq.SetBinding(MLComboBox.SelectedItemProperty, new System.Windows.Data.Binding("InputFrequency")
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.InputFreqConverter,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged

                });
                cmbInputFreq.SetBinding(MLComboBox.IsEnabledProperty, new System.Windows.Data.Binding("IsDeviceSettingsEnabled")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });

                hlkMode.SetBinding(MLHyperLink.IsEnabledProperty, new System.Windows.Data.Binding("IsDeviceSettingsEnabled")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });

                // Read-only state is driven by Controls.IsUserDefinedInputFreqReadOnly, which
                // cmbInputFreq_OnSelectionChange clears for User-Defined and sets for presets.
                tbUserDefinedInputFreq.SetBinding(MLTextBox.TextBoxReadOnlyProperty, new System.Windows.Data.Binding("IsUserDefinedInputFreqReadOnly")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });

                // The converter parameter is the read-only flag's value at the moment this binding
                // is made; later changes of the flag are not passed to the converter.
                tbUserDefinedInputFreq.SetBinding(MLTextBox.TextBoxContentProperty, new System.Windows.Data.Binding("InputFrequency")
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                    Mode = BindingMode.OneWay,
                    Converter = App.Context.InputFreqTextBoxConverter,
                    ConverterParameter = tbUserDefinedInputFreq.TextBoxReadOnly
                });

                tbUserDefinedInputFreq.SetBinding(MLTextBox.IsEnabledProperty, new System.Windows.Data.Binding("IsDeviceSettingsEnabled")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });

                // Cancel availability follows Controls.IsCancelButtonEnabled, which is cleared
                // below on connect and set after each successful apply.
                btnCancelDeviceChanges.SetBinding(MLButton.IsEnabledProperty, new System.Windows.Data.Binding("IsCancelButtonEnabled")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });

                tbUserDefinedInputFreqDiv.SetBinding(MLTextBox.TextBoxContentProperty, new System.Windows.Data.Binding("InputFrequencyDiv") 
                {
                    Source = App.Context.DSODevice.ConfigurationData,
                    Mode = BindingMode.OneWay
                });

                tbUserDefinedInputFreqDiv.SetBinding(MLTextBox.TextBoxReadOnlyProperty, new System.Windows.Data.Binding("IsUserDefinedInputFreqReadOnly")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });

                tbUserDefinedInputFreqDiv.SetBinding(MLTextBox.IsEnabledProperty, new System.Windows.Data.Binding("IsDeviceSettingsEnabled")
                {
                    Source = App.Context.Controls,
                    Mode = BindingMode.OneWay
                });

                // When simulating from a file the Apply/Cancel buttons are hidden but not
                // collapsed, so the layout keeps their space.
                App.Context.Controls.ApplyCancelVisible = App.Context.Controls.IsSimulatingFromFile ? Visibility.Hidden : Visibility.Visible;
                App.Context.Controls.IsCancelButtonEnabled = false;
                App.Context.Controls.IsCaptureButtonEnabled = true;

                // A stored history entry whose IpAddress matches the connected device overrides
                // the bound values with the last applied line rate, pattern and input frequency;
                // only the first match is used.
                DeviceHistoryEntry entry = App.Context.DeviceHistory.Where(dhe => dhe.IpAddress == App.Context.DSODevice.IpAddress).FirstOrDefault();
                if (entry != null )
                {
                    cmbLineRate.ComboboxText = entry.LineRate.ToString();
                    cmbPattern.ComboboxText = entry.Pattern.ToString();
                    tbUserDefinedInputFreq.TextBoxContent = entry.InputFrequency.ToString();
                    // SSPRQ is stored as a flag next to the numeric pattern, so it replaces the
                    // pattern text set on the line above.
                    if (entry.IsSSPRQ)
                    {
                        cmbPattern.ComboboxText = "SSPRQ";
                    };
                }
                // Bit i of the mask enables channel i. For example, a mask of 5 (binary 0101) with
                // 4 channels gives Channel 0 and Channel 2 enabled, Channel 1 and Channel 3
                // disabled.
                ushort enabledChannelsMask = App.Context.DSODevice.ConfigurationData.EnabledChannels;
                ocEnabledChannels.Clear();
                for (int i = 0; i < App.Context.DSODevice.ConfigurationData.ChannelCount; i++)
                {
                    bool isEnabled = ((ushort)Math.Pow(2, i) & enabledChannelsMask) == 0 ? false : true;
                    ocEnabledChannels.Add(new ChannelSelectorItem() { Enabled = isEnabled, Name = $"Channel {i}" });
                }
            }
            else
            {

                // On disconnect only the combo item-source and selection bindings are cleared; the
                // pattern and frequency boxes are blanked by assigning empty text.
                BindingOperations.ClearBinding(cmbLineRate, MLComboBox.ItemsSourceProperty);
                BindingOperations.ClearBinding(cmbLineRate, MLComboBox.SelectedItemProperty);

                BindingOperations.ClearBinding(cmbPattern, MLComboBox.ItemsSourceProperty);
                BindingOperations.ClearBinding(cmbPattern, MLComboBox.ComboboxTextProperty);

                BindingOperations.ClearBinding(cmbInputFreq, MLComboBox.ItemsSourceProperty);
                BindingOperations.ClearBinding(cmbInputFreq, MLComboBox.SelectedItemProperty);

                cmbPattern.ComboboxText = "";
                tbUserDefinedInputFreq.TextBoxContent = "";
                tbUserDefinedInputFreqDiv.TextBoxContent = "";
            }
        }

        /// <summary>
        /// Read-only frequency boxes are drawn at 0.6 opacity and editable ones at full opacity.
        /// </summary>
        private void Controls_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsUserDefinedInputFreqReadOnly")
            {
                this.tbUserDefinedInputFreq.Opacity = App.Context.Controls.IsUserDefinedInputFreqReadOnly ? 0.6 : 1;
                this.tbUserDefinedInputFreqDiv.Opacity = App.Context.Controls.IsUserDefinedInputFreqReadOnly ? 0.6 : 1;
            }
        }

        /// <summary>
        /// used when we switch to/from CDR mode
        /// </summary>
        public void UpdateSettingsBasedOnCDR()
        {
            // Both combos are rebound to the CDR or non-CDR lists according to
            // Controls.IsCDREnabled. The casts below require the rate list to be a List<double>
            // and the frequency list a List<string>; otherwise the as-casts yield null and the
            // lookups throw.
            BindingOperations.ClearBinding(this.cmbLineRate, MLComboBox.ItemsSourceProperty);
            BindingOperations.ClearBinding(this.cmbInputFreq, MLComboBox.ItemsSourceProperty);

            cmbLineRate.SetBinding(MLComboBox.ItemsSourceProperty, new System.Windows.Data.Binding(App.Context.Controls.IsCDREnabled ? "AvailableRatesCDR" : "AvailableRates")
            {
                Source = App.Context,
            });

            cmbInputFreq.SetBinding(MLComboBox.ItemsSourceProperty, new System.Windows.Data.Binding(App.Context.Controls.IsCDREnabled ? "AvailableInputFrequenciesCDR" : "AvailableInputFrequencies")
            {
                Source = App.Context,
            });

            //retreive the index in new cmbLineRates for current line rate
            int index = (cmbLineRate.ItemsSource as List<double>).IndexOf(App.Context.DSODevice.ConfigurationData.LineRate);
            // If the current line rate is not in the new list, the first rate is selected instead;
            // the configured value itself is kept and shown as text.
            if (index < 0) index = 0;
            cmbLineRate.SelectedIndex = index;
            App.Context.DSODevice.ConfigurationData.LineRate = App.Context.DSODevice.ConfigurationData.LineRate;
            cmbLineRate.ComboboxText = App.Context.DSODevice.ConfigurationData.LineRate.ToString();

            // retreive the corresponding string value for in put frequency
            string inputFreq = Common.ConvertInputFreqToString(App.Context.DSODevice.ConfigurationData.InputFrequency, App.Context.DSODevice.ConfigurationData.LineRate);

            // check if inputFreq string is in the new frequencies list, else - user defined
            var frequencyOptions = cmbInputFreq.ItemsSource as List<string>;
            // Picks the exact preset string if the new list has it, else User-Defined if offered,
            // else the first item. For example, a frequency that converts to a string absent from
            // the CDR list falls back to User-Defined.
            cmbInputFreq.SelectedIndex =  frequencyOptions.Contains(inputFreq) ? frequencyOptions.IndexOf(inputFreq) :
                                          frequencyOptions.Contains("User-Defined") ? frequencyOptions.IndexOf("User-Defined") : 0;
            // if selected is user-difined, update the control, else they'll updated already
            if (!object.Equals(cmbInputFreq.SelectedItem, "User-Defined")) return;

            // Only for User-Defined: the divider box is refilled from ConfigurationData and a
            // synthetic Return recomputes the frequency text from it and the line rate.
            tbUserDefinedInputFreqDiv.TextBoxContent = App.Context.DSODevice.ConfigurationData.InputFrequencyDiv.ToString();

            // The divider handler ignores its sender, so passing null is fine; the key event
            // carries a zero timestamp and only its Return key matters.
            tbUserDefinedInputFreqDiv_KeyDown(null, new KeyEventArgs(Keyboard.PrimaryDevice,
                                                                     Keyboard.PrimaryDevice.ActiveSource,
                                                                     0, Key.Return));
        }

        /// <summary>
        /// Events forwarded to the owner; most handlers below just re-raise them with the original
        /// sender and arguments.
        /// </summary>
        public event RoutedEventHandler OnClkInputClick;
        public event MouseButtonEventHandler OnLineratePreviewMouseUp;
        public event MouseButtonEventHandler OnClockFrequencyPreviewMouseUp;
        public event EventHandler OnModeChanged;
        public event EventHandler OnChannelSelectionChanged;
        public event MenuItemEventHandler OnConfigSettingMenuItemClick;
        public event TurnOffMeasurementsEventHandler OnTurnOffMeasurements;
        public event EventHandler OnCancelButtonPressed;
        public event PatternChangeEventHandler OnPatternChanged;

        /// <summary>
        /// Runs only when an item was added. SSPRQ is encoded as pattern value 0xffff, any other
        /// item text must parse as an int or int.Parse throws.
        /// </summary>
        private void cmbPattern_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var mainController = MainController.GetManager();
                int patternValue;
                if (e.AddedItems[0].ToString() != "SSPRQ")
                {
                    patternValue = int.Parse(e.AddedItems[0].ToString());
                }
                else
                {
                    patternValue = 0xffff;
                }
                // The combo text is forced to the chosen item so ApplyChanges later validates and
                // parses exactly this text.
                this.cmbPattern.ComboboxText = e.AddedItems[0].ToString();
                //When user selects a pattern update the visibility of the checkbox
                if (e.AddedItems.Count > 0 && e.AddedItems[0] != null)
                {
                    // The PNQ-doubled checkbox and horizontal limits are refreshed from the chosen
                    // pattern and the current hardware-average count; the limits are skipped when
                    // no device is connected.
                    UpdatePNQDoubledCheckboxVisibility(patternValue);
                    if (App.Context.DSODevice != null)
                        App.Context.UpdateHorizontalSettingsLimits(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternValue, (int)mainController.HorizontalSettingsPanelObj.ntbNbOfHWAverages.Value);
                }

                // Any pattern selection reveals Apply/Cancel, even with no device connected.
                App.Context.Controls.ApplyCancelVisible = Visibility.Visible;

                if (e.AddedItems.Count > 0  && e.AddedItems[0].ToString() != "")
                {
                    // The sample count is recomputed from the new pattern and the device's stored
                    // PhaseShifterSteps, so a device must be connected here.
                    mainController.HorizontalSettingsPanelObj.UpdateNumberOfSamples(patternValue, App.Context.DSODevice.ConfigurationData.PhaseShifterSteps);
                }
            }
        }

        /// <summary>
        /// Re-raises the button click for OnClkInputClick subscribers.
        /// </summary>
        private void MLButton_OnClick(object sender, RoutedEventArgs e)
        {
            OnClkInputClick?.Invoke(sender, e);
        }

        private void lbl_InputFrequency_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            OnClockFrequencyPreviewMouseUp?.Invoke(sender, e);
        }

        /// <summary>
        /// The Metro skin is applied once on load, and the main controller is cached here for the
        /// cancel and apply paths.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SkinStorage.SetVisualStyle(btnRun, "Metro");
            mainController = MainController.GetManager();
        }

        private void hlkMode_OnActionTriggered(object sender, EventArgs e)
        {
            OnModeChanged?.Invoke(sender, e);
        }
        
        private void ConfigSettingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnConfigSettingMenuItemClick?.Invoke(sender as MenuItem, e);
        }

        /// <summary>
        /// The settings link opens its own context menu anchored to the link; the sender must be an
        /// MLHyperLink with a ContextMenu.
        /// </summary>
        private void hlkSettings_OnActionTriggered(object sender, EventArgs e)
        {
            MLHyperLink hlk = sender as MLHyperLink;
            ContextMenu settingsMenu = hlk.ContextMenu;
            settingsMenu.PlacementTarget = hlk;
            settingsMenu.IsOpen = true;
        }

        private void hlkChannelSelection_OnActionTriggered(object sender, EventArgs e)
        {
            OnChannelSelectionChanged?.Invoke(sender, e);
        }
       
        #region members
        /// <summary>
        /// The getter marshals the read to the UI thread through Dispatcher.Invoke so background
        /// code can query it; the initial true is always overwritten. The setter has no marshalling
        /// and must run on the UI thread.
        /// </summary>
        public bool IsSciGraphRendering
        {
            get
            {
                bool isSciGraphRendering = true;
                Dispatcher.Invoke(() => { isSciGraphRendering = (bool)GetValue(IsSciGraphRenderingProperty); });
                return isSciGraphRendering;
            }
            set { SetValue(IsSciGraphRenderingProperty, value); }
        }
        #endregion

        #region dependency properties
        /// <summary>
        /// Binds two-way by default and starts false; InvokeRunButton sets it true on play and
        /// false on pause in continuous mode.
        /// </summary>
        private static readonly DependencyProperty IsSciGraphRenderingProperty = DependencyProperty.Register("IsSciGraphRendering", typeof(bool), typeof(ConfigSettings),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// RunStatus defaults to "Run".
        /// </summary>
        private static readonly DependencyProperty RunStatusProperty = DependencyProperty.Register("RunStatus", typeof(string),
            typeof(ConfigSettings), new PropertyMetadata()
            {
                DefaultValue = "Run"
            });
        #endregion

        public string RunStatus
        {
            get { return (string)GetValue(RunStatusProperty); }
            set
            {
                SetValue(RunStatusProperty, value);
            }
        }

        /// <summary>
        /// Default items: Single checked and Continuous unchecked. Names come from
        /// CaptureModes.ToString so DropDownMenuItem_Click can parse the header back with
        /// Enum.Parse. The list instance is shared as the default by every ConfigSettings.
        /// </summary>
        private static readonly DependencyProperty DropDownItemsProperty = DependencyProperty.Register("DropDownItems", typeof(List<CaptureModeModel>),
            typeof(ConfigSettings), new PropertyMetadata(
                new List<CaptureModeModel>() {
                    new CaptureModeModel() { Name= CaptureModes.Single.ToString(), IsChecked=true, Flag = new BitmapImage(new Uri("/Images/Dark/PlayIconGray.png", UriKind.RelativeOrAbsolute)) },
            new CaptureModeModel() { Name= CaptureModes.Continuous.ToString(), IsChecked=false, Flag = new BitmapImage(new Uri("/Images/Dark/PlayIconGray.png", UriKind.RelativeOrAbsolute)) }
            }));

        public System.Collections.Generic.List<CaptureModeModel> DropDownItems
        {
            get { return (List<CaptureModeModel>)GetValue(DropDownItemsProperty); }
            set
            {
                SetValue(DropDownItemsProperty, value);
            }
        }

        public event GraphEventHandler OnRun;
        public event GraphEventHandler OnPause;

        private void DropDownMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as DropDownMenuItem;

            // The header text must exactly match a CaptureModes name or Enum.Parse throws; the run
            // button label then follows through its CaptureMode binding.
            userSettingsData.CaptureMode = (CaptureModes)Enum.Parse(typeof(CaptureModes), item.Header.ToString());
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles according to NextRunMode, which InvokeRunButton flips after each
            // press in continuous mode.
            InvokeRunButton(userSettingsData.NextRunMode);
        }

        /// <summary>
        /// In continuous mode the button toggles: Play shows the pause icon, sets NextRunMode to
        /// Pause, enables rendering and raises OnRun; Pause does the reverse and raises OnPause. In
        /// single mode the capture button is disabled, OnRun is raised, and the run-mode fields are
        /// left unchanged.
        /// </summary>
        public void InvokeRunButton(RunModeEnum runMode)
        {
            if (userSettingsData.CaptureMode == CaptureModes.Continuous)
            {
                if (runMode == RunModeEnum.Play)
                {
                    App.Context.Controls.PlayPauseImage = "/Images/Dark/PauseIconGray.png";
                    userSettingsData.NextRunMode = RunModeEnum.Pause;
                    userSettingsData.LastRunMode = runMode;
                    IsSciGraphRendering = true;
                    OnRun?.Invoke();

                }
                else
                {
                    App.Context.Controls.PlayPauseImage = "/Images/Dark/PlayIconGray.png";
                    userSettingsData.NextRunMode = RunModeEnum.Play;
                    userSettingsData.LastRunMode = runMode;
                    IsSciGraphRendering = false;
                    OnPause?.Invoke();
                }
            }
            else
            {
                App.Context.Controls.IsCaptureButtonEnabled = false;
                OnRun?.Invoke();
            }
        }

        private void ChSel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.OnChannelSelectionChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Both branches use the same enabled and disabled PTB images; only the hover image
        /// differs, ON when checked and OFF when not, matching Ptb_OnToggleButtonChanged.
        /// </summary>
        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            hlkSettings.ImagePath = App.Context.Controls.ImagePrefix + "MenuBarIcon.png";
            if (Ptb.ToggleButtonIsChecked)
            {
                Ptb.ToggleEnabledImage = App.Context.Controls.ImagePrefix + "ON_PTB.png";
                Ptb.ToggleDisabledImage = App.Context.Controls.ImagePrefix + "OFF_PTB.png";
                Ptb.ToggleHoverImage = App.Context.Controls.ImagePrefix + "ON_PTB.png";
            }
            else
            {
                Ptb.ToggleEnabledImage = App.Context.Controls.ImagePrefix + "ON_PTB.png";
                Ptb.ToggleDisabledImage = App.Context.Controls.ImagePrefix + "OFF_PTB.png";
                Ptb.ToggleHoverImage = App.Context.Controls.ImagePrefix + "OFF_PTB.png";
            }
        }
        private int CalValue()
        {
            return -1;

        }

        public void ChangeVisual(System.Windows.DependencyObject obj, string resourcePath)
        {
        }

        /// <summary>
        /// While a continuous run is active (next action Pause), the drop-down is cancelled so the
        /// capture mode cannot change mid-run.
        /// </summary>
        private void btnRun_DropDownOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (userSettingsData.NextRunMode == RunModeEnum.Pause)
                e.Cancel = true;
        }

        /// <summary>
        /// Writes PTBEnabled straight into ConfigurationData on each toggle, without waiting for
        /// Apply; a device must be connected.
        /// </summary>
        private void Ptb_OnToggleButtonChanged(object sender, bool isChecked)
        {
            if (isChecked)
            {
                Ptb.ToggleHoverImage = App.Context.Controls.ImagePrefix + "ON_PTB.png";
                App.Context.DSODevice.ConfigurationData.PTBEnabled = true;
            }
            else
            {
                Ptb.ToggleHoverImage = App.Context.Controls.ImagePrefix + "OFF_PTB.png";
                App.Context.DSODevice.ConfigurationData.PTBEnabled = false;
            }
        }
        
        /// <summary>
        /// User-Defined unlocks both frequency boxes and empties them for manual entry. A preset is
        /// processed only if App.Context.AvailableInputFrequencies contains it; other selections
        /// change nothing but the Apply/Cancel visibility.
        /// </summary>
        private void cmbInputFreq_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;

            if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0].ToString() == "User-Defined")
                {
                    App.Context.Controls.IsUserDefinedInputFreqReadOnly = false;
                    this.tbUserDefinedInputFreq.TextBoxContent = string.Empty;
                    this.tbUserDefinedInputFreqDiv.TextBoxContent = string.Empty;
                }
                else
                {
                    if (App.Context.AvailableInputFrequencies.Contains(e.AddedItems[0].ToString()))
                    {
                        // An empty line rate box is filled from ConfigurationData before the
                        // preset is converted; the empty check below then stops with a prompt.
                        if (string.IsNullOrWhiteSpace(cmbLineRate.ComboboxText))
                            cmbLineRate.ComboboxText = App.Context.DSODevice.ConfigurationData.LineRate.ToString() ?? "";

                        if (cmbLineRate.ComboboxText.Equals(string.Empty))
                        {
                            MLMsgBox.Show("Please Provide a Line Rate");
                            return;
                        }

                        App.Context.Controls.IsUserDefinedInputFreqReadOnly = true;
                        // Frequency comes from the preset string and line rate, then divider =
                        // rate × 1000 / frequency. For example, rate 25 with a preset giving
                        // 156.25 yields divider 25000 / 156.25 = 160.
                        this.tbUserDefinedInputFreq.TextBoxContent = (Common.GetInputFreqFromString(e.AddedItems[0].ToString(), double.Parse(this.cmbLineRate.ComboboxText))).ToString();
                        this.tbUserDefinedInputFreqDiv.TextBoxContent = ((double.Parse(this.cmbLineRate.ComboboxText) * 1000) / double.Parse(this.tbUserDefinedInputFreq.TextBoxContent)).ToString();                       
                    }
                }
            }
        }

        /// <summary>
        /// Cancel restores the controls from ConfigurationData. These OneTime bindings replace the
        /// live ones made on connection, so later configuration changes do not refresh these
        /// controls until the next connection.
        /// </summary>
        private void btnCancelDeviceChanges_OnClick(object sender, RoutedEventArgs e)
        {

            // reset to initial values
            this.cmbLineRate.SetBinding(MLComboBox.SelectedItemProperty, new System.Windows.Data.Binding("LineRate")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Mode = BindingMode.OneTime
            });

            txtbxADCRate.SetBinding(MLTextBox.TextBoxContentProperty, new System.Windows.Data.Binding("AdcRate")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Mode = BindingMode.OneTime
            });

            txtbxSignalRate.SetBinding(MLTextBox.TextBoxContentProperty, new System.Windows.Data.Binding("SignalRate")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Mode = BindingMode.OneTime
            });

            cmbPattern.SetBinding(MLComboBox.ComboboxTextProperty, new System.Windows.Data.Binding("PatternLength")
            {
                Source = App.Context.DSODevice.ConfigurationData,
            });

            cmbInputFreq.SetBinding(MLComboBox.SelectedItemProperty, new System.Windows.Data.Binding("InputFrequency")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Mode = BindingMode.OneWay,
                Converter = App.Context.InputFreqConverter
            });

            // Restoring SignalCoding in UserSettings fires UserSettingsData_PropertyChanged, which
            // updates the mode icon before it is rebound below.
            App.Context.UserSettings.SignalCoding = App.Context.DSODevice.ConfigurationData.SignalCoding;

            // SSPRQ is a flag beside PatternLength, so it overrides the numeric text just bound.
            if (App.Context.DSODevice.ConfigurationData.IsSSPRQ)
            {
                cmbPattern.ComboboxText = "SSPRQ";
            }


            hlkMode.SetBinding(MLHyperLink.ImagePathProperty, new System.Windows.Data.Binding("SignalCoding")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Converter = App.Context.SignalCodingConverter,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // Samples per symbol is restored from PhaseShifterSteps when a phase shifter is used
            // and from samplesPerBit otherwise, the same rule used when writing history.
            mainController.HorizontalSettingsPanelObj.ntbAccumulatedWaveform.Value = App.Context.DSODevice.ConfigurationData.phaseShifterSlices;
            mainController.HorizontalSettingsPanelObj.ntbNbOfHWAverages.Value = App.Context.DSODevice.ConfigurationData.HardwareAverages;
            mainController.HorizontalSettingsPanelObj.ntbSamplesPerSymbol.Value = App.Context.DSODevice.ConfigurationData.UsePhaseShifter ? 
                App.Context.DSODevice.ConfigurationData.PhaseShifterSteps : App.Context.DSODevice.ConfigurationData.samplesPerBit;
            mainController.HorizontalSettingsPanelObj.ntbNumberOfSamples.Value = App.Context.DSODevice.ConfigurationData.CaptureDataLength;

            mainController.HorizontalSettingsPanelObj.chkbxPTB.IsChecked = App.Context.DSODevice.ConfigurationData.PTBEnabled;
            mainController.HorizontalSettingsPanelObj.tbPTBFrequency.TextBoxContent = App.Context.DSODevice.ConfigurationData.PTBFrequency.ToString();

            chkbxPNQDoubled.IsChecked = App.Context.DSODevice.ConfigurationData.IsPNQDoubled;

            // The CDR flag is restored both in Controls and on the hardware through
            // SetUseCDRClock.
            App.Context.Controls.IsCDREnabled = App.Context.DSODevice.ConfigurationData.IsCDREnabled;
            App.Context.DSODevice.ConfigurationManager.SetUseCDRClock(App.Context.DSODevice.ConfigurationData.IsCDREnabled);

            // Call MainController to reset the VS from device DeviceConfigData
            OnCancelButtonPressed?.Invoke(this, null);

            // Hiding Apply/Cancel marks the panel as matching the device again.
            App.Context.Controls.ApplyCancelVisible = Visibility.Hidden;
        }

        /// <summary>
        /// Delegates to ApplyChanges, which handles its own exceptions.
        /// </summary>
        private async void btnApplyDeviceChanges_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyChanges();
        }

        /// <summary>
        /// Validation runs in order and stops at the first failure with a message, before anything
        /// is written. Line rate must match digits with an optional decimal part ("25" and
        /// "26.5625" pass, "25." and "-1" fail); pattern must be all digits or exactly "SSPRQ".
        /// Frequency and divider are rejected only when empty or exactly "0", so "0.0" passes.
        /// </summary>
        public async void ApplyChanges()
        {
            // perform validation
            if (string.IsNullOrEmpty(this.tbUserDefinedInputFreq.TextBoxContent) || tbUserDefinedInputFreq?.TextBoxContent == "0")
            {
                MLMsgBox.Show("Please provide a value for the input frequency");
                return;
            }

            // perform some error validations here
            if (string.IsNullOrEmpty(this.cmbLineRate.ComboboxText) || !Regex.IsMatch(cmbLineRate.ComboboxText, @"^\d+(\.\d+)?$"))
            {
                MLMsgBox.Show("Please provide a value for the line rate");
                return;
            }
            if (string.IsNullOrEmpty(this.cmbPattern.ComboboxText) || (!Regex.IsMatch(cmbPattern.ComboboxText, @"^\d+$") && cmbPattern.ComboboxText != "SSPRQ"))
            {
                MLMsgBox.Show("Please provide a value for the pattern");
                return;
            }
            if (string.IsNullOrEmpty(this.tbUserDefinedInputFreqDiv.TextBoxContent) || tbUserDefinedInputFreqDiv?.TextBoxContent == "0")
            {
                MLMsgBox.Show("Please provide a value for the input frequency's divider");
                return;
            }
            // The PTB frequency is required only when the PTB checkbox is checked.
            if (string.IsNullOrEmpty(this.mainController.HorizontalSettingsPanelObj.tbPTBFrequency.TextBoxContent) && this.mainController.HorizontalSettingsPanelObj.chkbxPTB.IsChecked == true)
            {
                MLMsgBox.Show("Please provide a value for the PTB frequency");
                return;
            }
            try
            {
                // Apply/Cancel stay disabled until the finally block, which also runs when a catch
                // block returns.
                App.Context.Controls.ApplyCancelEnabled = false;
                Dispatcher.Invoke(() =>
                {
                    LoadingPanel.LoadingText = "";
                    LoadingPanelProperties Properties = new LoadingPanelProperties();
                    Properties.BitmapWidth = 130.0;
                    Properties.BitmapHeight = 100.0;
                    Properties.BackgroundOpacity = 0.1;
                    Properties.BackgroundBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF393735"));
                    // The loading overlay covers the main window's MainContext; its text is black
                    // on the dark theme and white otherwise.
                    Properties.TextBrush = (App.Context.UserSettings.Theme == MLThemes.Themes.Dark) ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.White;
                    Properties.TextSize = 20.0;
                    LoadingPanel.ShowLoadingPanel((Application.Current.MainWindow as MainWindow).MainContext, Properties);
                }, System.Windows.Threading.DispatcherPriority.Background);

                // now update the deviceConfigdata
                App.Context.DSODevice.ConfigurationData.LineRate = Double.Parse(cmbLineRate.ComboboxText);
                // Fields are written one by one; if a later parse throws, the general catch
                // reports it but the fields already assigned keep their new values.
                App.Context.DSODevice.ConfigurationData.AdcRate = Double.Parse(this.txtbxADCRate.TextBoxContent);
                App.Context.DSODevice.ConfigurationData.SignalRate = Double.Parse(this.txtbxSignalRate.TextBoxContent);
                // The SSPRQ flag is taken from UserSettings.IsSSPRQPatternSelected, while
                // PatternLength is 0xffff whenever the pattern text is SSPRQ.
                App.Context.DSODevice.ConfigurationData.IsSSPRQ = App.Context.UserSettings.IsSSPRQPatternSelected;
                App.Context.DSODevice.ConfigurationData.PatternLength = cmbPattern.ComboboxText != "SSPRQ" ? int.Parse(cmbPattern.ComboboxText) : 0xffff;
                App.Context.DSODevice.ConfigurationData.InputFrequency = Double.Parse(this.tbUserDefinedInputFreq.TextBoxContent);
                App.Context.DSODevice.ConfigurationData.InputFrequencyDiv = Double.Parse(this.tbUserDefinedInputFreqDiv.TextBoxContent);

                App.Context.DSODevice.ConfigurationData.SignalCoding = App.Context.UserSettings.SignalCoding;
                // PhaseShifterSteps and samplesPerBit both receive the samples-per-symbol box
                // value.
                App.Context.DSODevice.ConfigurationData.PhaseShifterSteps = (int)mainController.HorizontalSettingsPanelObj.ntbSamplesPerSymbol.Value;
                App.Context.DSODevice.ConfigurationData.samplesPerBit = App.Context.DSODevice.ConfigurationData.PhaseShifterSteps;
                App.Context.DSODevice.ConfigurationData.CaptureDataLength = (int)mainController.HorizontalSettingsPanelObj.ntbNumberOfSamples.Value;
                App.Context.DSODevice.ConfigurationData.phaseShifterSlices = (int)mainController.HorizontalSettingsPanelObj.ntbAccumulatedWaveform.Value;
                App.Context.DSODevice.ConfigurationData.HardwareAverages = (int)mainController.HorizontalSettingsPanelObj.ntbNbOfHWAverages.Value;
                App.Context.DSODevice.ConfigurationData.PTBEnabled = (bool)mainController.HorizontalSettingsPanelObj.chkbxPTB.IsChecked;
                // An empty box, allowed while PTB is unchecked, keeps the configured frequency.
                if (!string.IsNullOrEmpty(mainController.HorizontalSettingsPanelObj.tbPTBFrequency.TextBoxContent))
                    App.Context.DSODevice.ConfigurationData.PTBFrequency = Double.Parse(mainController.HorizontalSettingsPanelObj.tbPTBFrequency.TextBoxContent);
                // PNQ doubling is taken from the checkbox, which may be hidden by
                // UpdatePNQDoubledCheckboxVisibility but keeps its checked state.
                App.Context.DSODevice.ConfigurationData.IsPNQDoubled = (bool)chkbxPNQDoubled.IsChecked;

                // With a phase shifter the sampling frequency equals the input frequency and the
                // divider box accepts 32-bit values; without one it accepts 16-bit values.
                if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                {
                    App.Context.DSODevice.ConfigurationData.SamplingFrequency = App.Context.DSODevice.ConfigurationData.InputFrequency;
                    App.Context.Controls.InputFrequencyDividerType = ML.MLTextBox.Validation.UI32;                    
                }
                else
                {
                    App.Context.Controls.InputFrequencyDividerType = ML.MLTextBox.Validation.UI16;
                }

                // before we configure the device, disable the measurements that would have to be turned off because of the changed device settings
                List<UCMeasurement> toggledMeasurements = new List<UCMeasurement>();

                // Only when channel selection is mandatory: a channel enabled in App.Context but
                // unticked in the selector is collected. For example, context mask 0111 and
                // selector 0101 give channel 1 to disable.
                if (App.Context.DSODevice.DisplayConfig.ChannelSelector == FeatureSupportType.MANDATORY)
                {
                    List<int> channelsToDisable = new List<int>();

                    var enabledChannels = App.Context.EnabledChannels;
                    var currentChannelSelectorEnabledChannels = mainController.MainWindowObj.ChannelSelectionControl.EnabledChannels;
                    foreach (var cs in App.Context.DSODevice.DisplayConfig.ChannelsInfo)
                    {
                        bool bHardwareSelection = (enabledChannels & (int)Math.Pow(2, cs.ActualIndex)) > 0;
                        bool bSelection = (currentChannelSelectorEnabledChannels & (int)Math.Pow(2, cs.ActualIndex)) > 0;
                        if (bHardwareSelection && !bSelection)
                        {
                            channelsToDisable.Add(cs.ActualIndex);
                        }
                    }

                    // For each measurement type, each signal's filter template is located by id,
                    // and its index in App.Context.FiltersTemplates is used as the channel index.
                    // Signals on disabled channels lose their displayed rows of the same id and
                    // type, then are removed; ToList copies allow removal while iterating.
                    if (channelsToDisable.Count > 0)
                    {
                        foreach (var me in App.Context.SelectedMeasurements.Keys.ToList())
                        {
                            List<SignalMeasurement> signalsList = App.Context.SelectedMeasurements[me];
                            foreach (var sm in signalsList.ToList())
                            {
                                FiltersTemplate ft = App.Context.DSODevice.ProcessingEngine.FiltersTemplates.Where(filter => filter?.FindById(sm.SignalId) != null).FirstOrDefault();
                                int index = App.Context.FiltersTemplates.IndexOf(ft);
                                if (ft != null && channelsToDisable.Contains(index))
                                {                                  
                                    var filter = App.Context.DSODevice.ProcessingEngine.FiltersTemplates[index].FindById(sm.SignalId);
                                    if (filter != null)
                                    {
                                        foreach (var dm in App.Context.Measurements.DisplayedMeasurements.ToList())
                                        {
                                            if (dm.ID == filter.Id && dm.MeasurementEnum == me)
                                            {
                                                // This measurements row to be removed
                                                App.Context.Measurements.DisplayedMeasurements.Remove(dm);
                                            }
                                        }
                                    }
                                    signalsList.Remove(sm);
                                }
                            }

                            // A measurement type left with no signals is dropped, and its
                            // UCMeasurement, if found, is queued to be turned off.
                            if (App.Context.SelectedMeasurements[me].Count < 1)
                            {
                                App.Context.SelectedMeasurements.Remove(me);
                                UCMeasurement ucm = MeasurementsModel.SelectedMeasurements.Where(m => m.MeasurementEnum.Value == me).FirstOrDefault();
                                if (ucm != null)
                                {
                                    toggledMeasurements.Add(ucm);
                                }
                            }
                        }
                    }
                    // Also need to save the settings in user settings
                    App.Context.EnabledChannels = mainController.MainWindowObj.ChannelSelectionControl.EnabledChannels;
                }


                // Measurements usable for both codings stay. NRZ-only ones are queued when the
                // chosen coding is not NRZ, and PAM4-only ones when it is not PAM4.
                foreach (var me in MeasurementsModel.SelectedMeasurements.ToList())
                {
                    if (me.CodingAvailability != UCMeasurement.Mode.Both)
                    {
                        if ((me.CodingAvailability == UCMeasurement.Mode.NRZ) && (App.Context.UserSettings.SignalCoding != Fenlato.DSO.DotNet.SystemFramework.SignalCodingEnum.NRZ))
                        {
                            toggledMeasurements.Add(me);
                        }
                        else if ((me.CodingAvailability == UCMeasurement.Mode.Pam4) && (App.Context.UserSettings.SignalCoding != Fenlato.DSO.DotNet.SystemFramework.SignalCodingEnum.PAM4))
                        {
                            toggledMeasurements.Add(me);
                        }
                    }
                }

                // Subscribers turn the queued measurements off before the device is reconfigured.
                if (toggledMeasurements.Count > 0)
                {
                    OnTurnOffMeasurements?.Invoke(toggledMeasurements);
                }

                // Configure runs on a thread-pool thread so the UI stays responsive; the await
                // resumes on the UI thread, and any exception from Configure surfaces here and
                // reaches the catch blocks.
                await Task.Run(() =>
                {
                    App.Context.DSODevice.Configure();
                });

                App.Context.Controls.UpdateStatusbarAOPValue = false;
                App.Context.Controls.AOPLevel = true;

                // Applied values go to the first DeviceHistory entry, not to an entry looked up by
                // IP as on connection, and are then saved.
                App.Context.DeviceHistory[0].LineRate = App.Context.DSODevice.ConfigurationData.LineRate;
                App.Context.DeviceHistory[0].Pattern = App.Context.DSODevice.ConfigurationData.PatternLength;
                App.Context.DeviceHistory[0].IsSSPRQ = App.Context.DSODevice.ConfigurationData.IsSSPRQ;
                App.Context.DeviceHistory[0].InputFrequency = App.Context.DSODevice.ConfigurationData.InputFrequency;
                App.Context.DeviceHistory[0].SignalCoding = App.Context.DSODevice.ConfigurationData.SignalCoding;
                App.Context.DeviceHistory[0].NumberOfWaveforms = App.Context.DSODevice.ConfigurationData.phaseShifterSlices;
                App.Context.DeviceHistory[0].SamplesPerSymbol = App.Context.DSODevice.ConfigurationData.UsePhaseShifter ?
                App.Context.DSODevice.ConfigurationData.PhaseShifterSteps : App.Context.DSODevice.ConfigurationData.samplesPerBit;
                App.Context.DeviceHistory[0].HardwareAverages = App.Context.DSODevice.ConfigurationData.HardwareAverages;
                App.Context.DeviceHistory[0].PTBEnabled = App.Context.DSODevice.ConfigurationData.PTBEnabled;
                App.Context.DeviceHistory[0].PTBFrequency = App.Context.DSODevice.ConfigurationData.PTBFrequency;

                App.Context.SaveDeviceHistory();

                // After success the latest signal is marked dirty, Cancel becomes available and
                // Apply/Cancel is hidden.
                App.Context.IsLatestSignalDirty = true;
                App.Context.Controls.IsCancelButtonEnabled = true;
                App.Context.Controls.ApplyCancelVisible = Visibility.Hidden;

                // Let's update the PG and re-assign its SelectedObject so the ItemSource is updated
                mainController.PropertyGridObj.UpdateCustomEditorCollectionSource();
                var selectedObject = (mainController.PropertyGridObj.PropertyInfoGrid as Syncfusion.Windows.PropertyGrid.PropertyGrid).SelectedObject;
                (mainController.PropertyGridObj.PropertyInfoGrid as Syncfusion.Windows.PropertyGrid.PropertyGrid).SelectedObject = null;
                (mainController.PropertyGridObj.PropertyInfoGrid as Syncfusion.Windows.PropertyGrid.PropertyGrid).SelectedObject = selectedObject;
            }
            catch (FileNotLoadedException exc)
            {
                // A FileNotLoadedException is fatal: the application shuts down once the message
                // is acknowledged with OK.
                if (MLMsgBox.Show("Fatal Error", exc.Message + ". Quiting...") == MessageBoxResult.OK)
                {
                    Application.Current.Shutdown();
                }
                return;
            }
            catch (Exception exc)
            {
                MLMsgBox.Show("Error", exc.Message);
                App.Context.Controls.ApplyCancelVisible = Visibility.Visible; // Let's make the Apply/Cancel visible so user can attempt to change the settings and hope it works this time
                return;
            }
            finally
            {
                // Always runs, even after a catch returns, so the overlay is hidden and
                // Apply/Cancel re-enabled on every path.
                Dispatcher.Invoke(() =>
                {
                    LoadingPanel.HideLoadingPanel((Application.Current.MainWindow as MainWindow).MainContext);
                });
                App.Context.Controls.ApplyCancelEnabled = true;
            }
        }

        /// <summary>
        /// Switches only from Light to Dark; choosing the current theme raises nothing.
        /// </summary>
        private void ConfigSettingsMenuItem_DarkThemeSelected(object sender, RoutedEventArgs e)
        {
            if (App.Context.UserSettings.Theme == MLThemes.Themes.Light)
            {
                App.Context.UserSettings.Theme = MLThemes.Themes.Dark;
                OnThemeChanged?.Invoke(MLThemes.Themes.Dark);
            }
        }

        /// <summary>
        /// Switches only from Dark to Light; choosing the current theme raises nothing.
        /// </summary>
        private void ConfigSettingsMenuItem_LightThemeSelected(object sender, RoutedEventArgs e)
        {
            if (App.Context.UserSettings.Theme == MLThemes.Themes.Dark)
            {
                App.Context.UserSettings.Theme = MLThemes.Themes.Light;
                OnThemeChanged?.Invoke(MLThemes.Themes.Light);
            }
        }

        /// <summary>
        /// Apply/Cancel is revealed first, even when there is no device or no input-frequency
        /// choice yet, in which case nothing else happens.
        /// </summary>
        private void cmbLineRate_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;

            if (App.Context.DSODevice == null)
                return;

            if (string.IsNullOrEmpty(cmbInputFreq.ComboboxText))
                return;

            if (e.AddedItems.Count > 0 && e.AddedItems[0].ToString() != "")
            {
                cmbLineRate.ComboboxText = e.AddedItems[0].ToString();
                cmbLineRate.SelectedItem = e.AddedItems[0];

                // With a preset frequency, the frequency text is recomputed from the preset and
                // the new rate and the divider is left alone.
                if (this.cmbInputFreq.ComboboxText != "User-Defined")
                {
                    this.tbUserDefinedInputFreq.TextBoxContent = (Common.GetInputFreqFromString(this.cmbInputFreq.ComboboxText, double.Parse(e.AddedItems[0].ToString()))).ToString();
                    return;
                }

                if (this.tbUserDefinedInputFreqDiv.TextBoxContent == string.Empty)
                    return;

                // With User-Defined, the divider is kept and the frequency follows the rate: rate
                // 25 and divider 160 give 25 × 1000 / 160 = 156.25.
                this.tbUserDefinedInputFreq.TextBoxContent = ((double.Parse(e.AddedItems[0].ToString()) * 1000) / double.Parse(tbUserDefinedInputFreqDiv.TextBoxContent)).ToString();
            }
        }

        /// <summary>
        /// Typing is turned into a synthetic selection change carrying the current text, so each
        /// key recomputes the frequency as a pick would; Left and Right are swallowed.
        /// </summary>
        private void cmbLineRate_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            object[] aobjAddedItems = new object[1] { this.cmbLineRate.ComboboxText };

            object[] aobjRemovedItems = new object[0];
            if (e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right)
            {
                e.Handled = true;
                return;
            }

            SelectionChangedEventArgs selectionArgs = new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent,
                aobjRemovedItems, aobjAddedItems);

            cmbLineRate_OnSelectionChange(sender, selectionArgs);
        }

        /// <summary>
        /// Only digits, keypad digits, the period and decimal keys, Backspace, Left and Right reach
        /// the line rate box; any other key is marked handled and dropped.
        /// </summary>
        private void cmbLineRate_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key < System.Windows.Input.Key.D0 || e.Key > System.Windows.Input.Key.D9) &&
                (e.Key < System.Windows.Input.Key.NumPad0 || e.Key > System.Windows.Input.Key.NumPad9) &&
                (e.Key != System.Windows.Input.Key.OemPeriod && e.Key != System.Windows.Input.Key.Decimal && e.Key != System.Windows.Input.Key.Back && e.Key != System.Windows.Input.Key.Left && e.Key != System.Windows.Input.Key.Right))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same filter on key-up, so ordinary KeyUp handlers of this element do not see the blocked
        /// keys.
        /// </summary>
        private void cmbLineRate_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((e.Key < System.Windows.Input.Key.D0 || e.Key > System.Windows.Input.Key.D9) &&
                (e.Key < System.Windows.Input.Key.NumPad0 || e.Key > System.Windows.Input.Key.NumPad9) &&
                (e.Key != System.Windows.Input.Key.OemPeriod && e.Key != System.Windows.Input.Key.Decimal && e.Key != System.Windows.Input.Key.Back && e.Key != System.Windows.Input.Key.Left && e.Key != System.Windows.Input.Key.Right))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Public callback field that receives each new Gaussian weight from
        /// nmGaussianWeight_OnValueChanged.
        /// </summary>
        public Action<double> GaussianFilterValueChanged;
        private void nmGaussianWeight_OnValueChanged(object sender, double value)
        {
            GaussianFilterValueChanged?.Invoke(value);
        }

        /// <summary>
        /// Any edit of the ADC rate reveals Apply/Cancel.
        /// </summary>
        private void txtbxADCRate_OnTextChange(object sender, TextChangedEventArgs e)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        /// <summary>
        /// Any edit of the signal rate reveals Apply/Cancel.
        /// </summary>
        private void txtbxSignalRate_OnTextChange(object sender, TextChangedEventArgs e)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        /// <summary>
        /// On leaving the frequency box, a synthetic Return on the divider recomputes frequency
        /// from the divider, then the combo shows the matching preset string or User-Defined.
        /// </summary>
        private void tbUserDefinedInputFreq_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.tbUserDefinedInputFreq.TextBoxContent != string.Empty)
            {
                MLTextBox mltxtbox = sender as MLTextBox;
                string strCalculatedInputFreq = string.Empty;
                tbUserDefinedInputFreqDiv_KeyDown(this.tbUserDefinedInputFreqDiv, new KeyEventArgs(Keyboard.PrimaryDevice,
                                                                     Keyboard.PrimaryDevice.ActiveSource,
                                                                     0, Key.Return));
                if (!this.cmbLineRate.ComboboxText.Equals(string.Empty))
                {
                   strCalculatedInputFreq = Common.ConvertInputFreqToString(double.Parse(mltxtbox.TextBoxContent.ToString()), double.Parse(this.cmbLineRate.ComboboxText));
                    
                }
                this.cmbInputFreq.ComboboxText = (this.cmbInputFreq.ItemsSource as List<string>).Contains(strCalculatedInputFreq) ? strCalculatedInputFreq : "User-Defined";
            }
        }

        /// <summary>
        /// Divider = rate × 1000 / frequency. With a phase shifter it is rounded to the nearest
        /// integer by adding 0.5 and truncating: rate 25 and frequency 150 give 166.67, shown as
        /// 167; without one, 166.666… is shown as is.
        /// </summary>
        private void tbUserDefinedInputFreq_OnTextChange(object sender, TextChangedEventArgs e)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;

            if (!string.IsNullOrEmpty(this.cmbLineRate.ComboboxText) &&
                !string.IsNullOrEmpty(this.tbUserDefinedInputFreq.TextBoxContent))
            {
                double div;
                if (App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                {
                    div = (int)(((double.Parse(this.cmbLineRate.ComboboxText) * 1000) / double.Parse(this.tbUserDefinedInputFreq.TextBoxContent)) + 0.5);
                }
                else
                {
                    div = ((double.Parse(this.cmbLineRate.ComboboxText) * 1000) / double.Parse(this.tbUserDefinedInputFreq.TextBoxContent));
                }
                this.tbUserDefinedInputFreqDiv.TextBoxContent = div.ToString();
            }
        }

        /// <summary>
        /// Only Return with a non-empty frequency box triggers the recompute.
        /// </summary>
        private void tbUserDefinedInputFreq_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (this.tbUserDefinedInputFreq.TextBoxContent != string.Empty)
                    UpdateInputFreqDivValue();
            }
        }

        /// <summary>
        /// Recomputes frequency from divider and line rate, then shows the matching preset string
        /// or User-Defined in the combo.
        /// </summary>
        public void UpdateInputFreqDivValue()
        {
            string strCalculatedInputFreq = string.Empty;
            tbUserDefinedInputFreqDiv_KeyDown(this.tbUserDefinedInputFreqDiv, new KeyEventArgs(Keyboard.PrimaryDevice,
                                                                                               Keyboard.PrimaryDevice.ActiveSource,
                                                                                               0, Key.Return));
            if (!this.cmbLineRate.ComboboxText.Equals("")) 
            {
                strCalculatedInputFreq = Common.ConvertInputFreqToString(double.Parse(this.tbUserDefinedInputFreq.TextBoxContent.ToString()), double.Parse(this.cmbLineRate.ComboboxText));
            
            }
                this.cmbInputFreq.ComboboxText = (this.cmbInputFreq.ItemsSource as List<string>).Contains(strCalculatedInputFreq) ? strCalculatedInputFreq : "User-Defined";
        }

        /// <summary>
        /// Any edit of the divider reveals Apply/Cancel.
        /// </summary>
        private void tbUserDefinedInputFreqDiv_OnTextChange(object sender, TextChangedEventArgs e)
        {
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        /// <summary>
        /// Same recompute as UpdateInputFreqDivValue, run when the divider box loses focus with
        /// text in it.
        /// </summary>
        private void tbUserDefinedInputFreqDiv_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.tbUserDefinedInputFreqDiv.TextBoxContent))
            {
                tbUserDefinedInputFreqDiv_KeyDown(null, new KeyEventArgs(Keyboard.PrimaryDevice,
                                                                     Keyboard.PrimaryDevice.ActiveSource,
                                                                     0, Key.Return));
                string strCalculatedInputFreq = string.Empty;
                if (!this.cmbLineRate.ComboboxText.Equals(string.Empty))
                {
                    strCalculatedInputFreq = Common.ConvertInputFreqToString(double.Parse(this.tbUserDefinedInputFreq.TextBoxContent.ToString()), double.Parse(this.cmbLineRate.ComboboxText));
                    
                }
                    this.cmbInputFreq.ComboboxText = (this.cmbInputFreq.ItemsSource as List<string>).Contains(strCalculatedInputFreq) ? strCalculatedInputFreq : "User-Defined";
            }
        }

        /// <summary>
        /// Central recompute behind every synthetic Return: needs both divider and rate text, sets
        /// frequency = rate × 1000 / divider (25 and 160 give 156.25), then picks the preset string
        /// for that frequency if the list has it, else User-Defined.
        /// </summary>
        private void tbUserDefinedInputFreqDiv_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!string.IsNullOrEmpty(this.tbUserDefinedInputFreqDiv.TextBoxContent) && !string.IsNullOrEmpty(cmbLineRate.ComboboxText))
                {
                    string strCalculatedInputFreq = string.Empty;
                    this.tbUserDefinedInputFreq.TextBoxContent = ((double.Parse(cmbLineRate.ComboboxText)*1000) / double.Parse(this.tbUserDefinedInputFreqDiv.TextBoxContent)).ToString();
                    if (!this.cmbLineRate.ComboboxText.Equals(string.Empty))
                    {
                     strCalculatedInputFreq = Common.ConvertInputFreqToString(double.Parse(this.tbUserDefinedInputFreq.TextBoxContent.ToString()), double.Parse(this.cmbLineRate.ComboboxText));
                        
                    }                    
                        this.cmbInputFreq.ComboboxText = (this.cmbInputFreq.ItemsSource as List<string>).Contains(strCalculatedInputFreq) ? strCalculatedInputFreq : "User-Defined";
                }
            }
        }

        /// <summary>
        /// A new equality converter per load checks the item when SelectedWavelength equals the
        /// single-mode value; the multi-mode item below does the same with its own value.
        /// </summary>
        private void miSingleMode_Loaded(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            ObjectEqualityConverter mConv = new ObjectEqualityConverter();

            mi.SetBinding(MenuItem.IsCheckedProperty, new System.Windows.Data.Binding("SelectedWavelength")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Converter = mConv,
                ConverterParameter = OToEWavelength.SINGLE_MODE_1310nm
            });
        }

        private void miMultiMode_Loaded(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            ObjectEqualityConverter mConv = new ObjectEqualityConverter();

            mi.SetBinding(MenuItem.IsCheckedProperty, new System.Windows.Data.Binding("SelectedWavelength")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Converter = mConv,
                ConverterParameter = OToEWavelength.MULTI_MODE_850nm
            });
        }

        /// <summary>
        /// The CDR menu item is visible only when the configuration reports HasDC.
        /// </summary>
        private void miCDR_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("HasDC")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Converter = new VisibilityConverter()
            });
        }

        /// <summary>
        /// Two-way binding, so ticking the item also updates Controls.IsCDREnabled; the Checked and
        /// Unchecked handlers push the choice to the hardware at once.
        /// </summary>
        private void miEnableCDR_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).SetBinding(MenuItem.IsCheckedProperty, new System.Windows.Data.Binding("IsCDREnabled")
            {
                Source = App.Context.Controls,
                Mode = BindingMode.TwoWay
            });
        }

        /// <summary>
        /// Resets the DC chip immediately, outside the Apply flow.
        /// </summary>
        private void miDCChipReset_Click(object sender, RoutedEventArgs e)
        {
            App.Context.DSODevice.ConfigurationManager.ResetDcChip();
        }

        private void miEnableCDR_Checked(object sender, RoutedEventArgs e)
        {
            App.Context.DSODevice.ConfigurationManager.SetUseCDRClock(true);
        }

        private void miEnableCDR_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Context.DSODevice.ConfigurationManager.SetUseCDRClock(false);
        }

        /// <summary>
        /// Letters are let through only so SSPRQ can be typed. Non-numeric text makes int.Parse
        /// throw, and the catch only reveals Apply/Cancel; numeric text updates the PNQ checkbox
        /// and horizontal limits without revealing Apply/Cancel.
        /// </summary>
        private void cmbPattern_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if ((e.Key < Key.D0 || e.Key > Key.D9) &&
                (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                (e.Key < Key.A || e.Key > Key.Z) && // just for SSPRQ
                (e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Back))
                {
                    e.Handled = true;
                    return;
                }

                if ((sender as MLComboBox).ComboboxText == "")
                    return;

                int patternValue = int.Parse((sender as MLComboBox).ComboboxText);

                UpdatePNQDoubledCheckboxVisibility(patternValue);

                if (App.Context.DSODevice != null)
                    App.Context.UpdateHorizontalSettingsLimits(App.Context.DSODevice.ConfigurationData.UsePhaseShifter, patternValue, (int)MainController.GetManager().HorizontalSettingsPanelObj.ntbNbOfHWAverages.Value);
            }
            catch
            {
                App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same key filter as key-up: digits, keypad digits, letters, Left, Right and Backspace
        /// pass; other keys are dropped.
        /// </summary>
        private void cmbPattern_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key < Key.D0 || e.Key > Key.D9) &&
                (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                (e.Key < Key.A || e.Key > Key.Z) && // just for SSPRQ
                (e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Back))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// The checkbox shows only for an even pattern whose half is in the listed set. For
        /// example, 254 halves to 127 and shows it; 256 halves to 128 and hides it; 127 and the
        /// SSPRQ value 0xffff are odd and hide it.
        /// </summary>
        public void UpdatePNQDoubledCheckboxVisibility(int patternValue)
        {
            //When user selects a pattern update the visibility of the checkbox
            if (patternValue % 2 == 0)
            {
                int harmonics = patternValue / 2;
                switch (harmonics)
                {
                    case 127:
                    case 511:
                    case 2047:
                    case 8191:
                    case 32767:
                    case 65535:
                        App.Context.Controls.IsPNQDoubledCheckboxVisible = true;
                        break;
                    default:
                        App.Context.Controls.IsPNQDoubledCheckboxVisible = false;
                        break;
                }
            }
            else
                App.Context.Controls.IsPNQDoubledCheckboxVisible = false;
        }

        /// <summary>
        /// Device info is hidden while the session is simulating; the inverted converter shows it
        /// otherwise.
        /// </summary>
        private void miDeviceInfo_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("IsSimulating")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Converter = new VisibilityConverter()
                {
                    Inverted = true
                },
            });
        }

        /// <summary>
        /// Reset to factory defaults is likewise hidden while simulating.
        /// </summary>
        private void miResetFactoryDefaults_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("IsSimulating")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Converter = new VisibilityConverter()
                {
                    Inverted = true
                },
            });
        }

        /// <summary>
        /// Optical settings are shown only when the configuration reports HasOptical.
        /// </summary>
        private void miOpticalSettings_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding("HasOptical")
            {
                Source = App.Context.DSODevice.ConfigurationData,
                Converter = new VisibilityConverter()
            });
        }
    }
}
