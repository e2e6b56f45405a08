/*
 * Holds the main window's view state, such as which buttons, panels and status-bar items are shown
 * or enabled, and raises PropertyChanged so bound controls refresh. A few stored flags
 * (IsCapturing, IsContinuousCaptureProcessing, IsPhaseShifterProcessing, IsSimulatingFromFile,
 * ApplyCancelVisible) feed many computed properties. Each flag's setter therefore also raises
 * notifications for the computed names that read it. Two handler methods take PropertyChanged
 * events from the device configuration and the processing engine and turn them into this object's
 * notifications, showing the Apply/Cancel pair when certain settings change. Some getters reach
 * the device through the injected context and others through App.Context.
 */
using ML;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System;
using System.Collections.Generic;
using Fenlato.DSO.DotNet.SystemFramework;
using DSOGen3;

namespace DSOGen3
{
    public class ControlsProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// Context passed to the constructor; read by IsAccumulationEnabled, the capture handler
        /// and the theme-based image path properties.
        /// </summary>
        private ConnectionContext _context;
        private bool _ftRemoveOptionVisible = true;

        /// <summary>
        /// Display text for each OToEType value. It is a public mutable field, so any caller can
        /// add or replace entries.
        /// </summary>
        public Dictionary<OToEType, string> OToEDisplayedLabelDictionary = new Dictionary<OToEType, string>()
        {
            { OToEType.Unknown,  "Unknown"},
            { OToEType.None,  "None" },
            { OToEType.SM25,  "25GHz SM" },
            { OToEType.Broadband25,  "25GHz Broadband" },
            { OToEType.MM25,  "25GHz MM" },
            { OToEType.Broadband38,  "38GHz MM" },
            { OToEType.Broadband42,  "42GHz SM" }
        };

        /// <summary>
        /// Only stores the context; nothing is subscribed here, so the two handlers run only once
        /// something attaches them to the matching events.
        /// </summary>
        public ControlsProperties(ConnectionContext context)
        {
            _context = context;
        }

        /// <summary>
        /// First re-raises every configuration change under the same name, so bindings to this
        /// object by those names refresh too, then reacts to the names listed below.
        /// </summary>
        public void ConfigurationData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
            switch (e.PropertyName)
            {
                // Changing pattern length, line rate, input frequency or signal coding shows
                // Apply/Cancel. Through the ApplyCancelVisible setter, that also turns off
                // S-parameters, config save and autoscale.
                case "PatternLength":
                case "LineRate":
                case "InputFrequency":
                case "SignalCoding":
                    ApplyCancelVisible = Visibility.Visible;
                    break;
                // IsAccumulationEnabled reads UsePhaseShifter directly, so it has to be announced
                // here for its bindings to update.
                case "UsePhaseShifter":
                    NotifyPropertyChanged("IsAccumulationEnabled");
                    ApplyCancelVisible = Visibility.Visible;
                    break;
                // HasDC only affects the CDR lock indicator; it does not show Apply/Cancel.
                case "HasDC":
                    NotifyPropertyChanged("IsCDRLockStatusVisible");
                    break;
            }
        }

        /// <summary>
        /// Reacts only to IsCapturing. It copies the engine's value into this object, whose setter
        /// fans out the enable/disable notifications. When a capture starts on real hardware (not
        /// simulating), it also asks the context to set the AOP level.
        /// </summary>
        public void ProcessingEngine_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCapturing")
            {
                IsCapturing = _context.DSODevice.ProcessingEngine.IsCapturing;
                if (IsCapturing && !App.Context.DSODevice.ConfigurationData.IsSimulating)
                {
                    App.Context.SetCorrectAOPLevel();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Defaults to the caller's member name, but every call in this class passes the name
        /// explicitly; nothing is raised when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// True only while Apply/Cancel is not Visible, i.e. no edited setting is waiting to be
        /// applied.
        /// </summary>
        public bool IsSParamsEnabled
        {
            get
            {
                return (_applyCancelVisible != Visibility.Visible);
            }
        }
        public bool FTRemoveOptionVisible
        {
            get { return _ftRemoveOptionVisible; }
            set
            {
                _ftRemoveOptionVisible = value;
                NotifyPropertyChanged("FTRemoveOptionVisible");
            }
        }
        /// <summary>
        /// Same rule as IsSParamsEnabled, read through the public property instead of the field.
        /// </summary>
        public bool IsSaveConfigMenuItemEnabled
        {
            get
            {
                return (ApplyCancelVisible != Visibility.Visible);
            }
        }
        //Returns Visible for Start/Cancel and Hidden for Apply/Cancel
        private Visibility _applyCancelVisible = Visibility.Hidden;
        /// <summary>
        /// While simulating from a file, the setter ignores the value and stores Hidden, so setting
        /// Visible then still leaves Hidden. It then announces the four properties derived from
        /// this value.
        /// </summary>
        public Visibility ApplyCancelVisible
        {
            get { return _applyCancelVisible; }
            set
            {
                _applyCancelVisible = IsSimulatingFromFile ? Visibility.Hidden : value;
                NotifyPropertyChanged("ApplyCancelVisible");
                NotifyPropertyChanged("StartVisible");
                NotifyPropertyChanged("IsSParamsEnabled");
                NotifyPropertyChanged("IsSaveConfigMenuItemEnabled");
                NotifyPropertyChanged("IsAutoScaleButtonEnabled");
            }
        }

        private bool _applyCancelEnabled = true;
        public bool ApplyCancelEnabled
        {
            get { return _applyCancelEnabled; }
            set { _applyCancelEnabled = value; NotifyPropertyChanged("ApplyCancelEnabled"); }
        }

        /// <summary>
        /// False when no device exists, so the getter does not dereference null. Otherwise it needs
        /// live hardware (not simulating) with a broadband O-to-E fitted.
        /// </summary>
        public bool IsWavelengthPickerVisible
        {
            get
            {
                if (App.Context.DSODevice == null)
                {
                    return false;
                }
                else
                {
                    return (App.Context.DSODevice.ConfigurationData.IsSimulating == false) &&
                           (App.Context.DSODevice.ConfigurationData.HasBroadbandOToE == true);
                }
            }
        }

        private bool _isCaptureButtonEnabled = true;
        public bool IsCaptureButtonEnabled
        {
            get
            {
                return _isCaptureButtonEnabled;
            }
            set
            {
                _isCaptureButtonEnabled = value; NotifyPropertyChanged("IsCaptureButtonEnabled");
            }
        }

        /// <summary>
        /// Needs no pending Apply/Cancel and no single, continuous or file-simulated run. It reads
        /// the backing fields, and each of those four setters announces this name.
        /// </summary>
        public bool IsAutoScaleButtonEnabled
        {
            get
            {
                return (ApplyCancelVisible != Visibility.Visible && !_isCapturing && !_isContinuousCaptureProcessing && !_isSimulatingFromFile);
            }
        }

        /// <summary>
        /// Inverse of Apply/Cancel: Start is Visible whenever Apply/Cancel is Hidden or Collapsed
        /// and Hidden otherwise, so the two never show at once.
        /// </summary>
        public Visibility StartVisible
        {
            get
            {
                if (_applyCancelVisible != Visibility.Visible)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public bool IsAccumulationEnabled
        {
            get
            {
                return _context.DSODevice.ConfigurationData.UsePhaseShifter;
            }
        }

        private bool _isCancelButtonEnabled = false;
        public bool IsCancelButtonEnabled
        {
            get { return _isCancelButtonEnabled; }
            set { _isCancelButtonEnabled = value; NotifyPropertyChanged("IsCancelButtonEnabled"); }
        }

        private CaptureStatus _statusBarCaptureStatus;
        public CaptureStatus StatusBarCaptureStatus
        {
            get { return _statusBarCaptureStatus; }
            set { _statusBarCaptureStatus = value; NotifyPropertyChanged("StatusBarCaptureStatus"); }
        }

        private int _numberOfAquisitionsCaptured;
        public int NumberOfAquisitionsCaptured
        {
            get { return _numberOfAquisitionsCaptured; }
            set { _numberOfAquisitionsCaptured = value; NotifyPropertyChanged("NumberOfAquisitionsCaptured"); }
        }

        /// <summary>
        /// Upper bound for samples per symbol; 4095 until something sets it.
        /// </summary>
        private int _maxSamplesPerSymbol = 4095;
        public int MaxSamplesPerSymbol
        {
            get { return _maxSamplesPerSymbol; }
            set { _maxSamplesPerSymbol = value; NotifyPropertyChanged("MaxSamplesPerSymbol"); }
        }
        private int _maxHardwareAverages;
        public int MaxHardwareAverages
        {
            get { return _maxHardwareAverages; }
            set { _maxHardwareAverages = value; NotifyPropertyChanged("MaxHardwareAverages"); }
        }

        private int _numberOfWaveforms;
        public int NumberOfWaveforms
        {
            get { return _numberOfWaveforms; }
            set { _numberOfWaveforms = value; NotifyPropertyChanged("NumberOfWaveforms"); }
        }

        /// <summary>
        /// The getter overrides the stored flag. Whenever device settings are disabled (file
        /// simulation, phase shifter, single or continuous capture), it returns true regardless of
        /// the field.
        /// </summary>
        private bool _isUserDefinedInputFreqReadOnly;
        public bool IsUserDefinedInputFreqReadOnly
        {
            get
            {
                if (!IsDeviceSettingsEnabled)
                {
                    return true;
                }
                return _isUserDefinedInputFreqReadOnly;
            }
            set { _isUserDefinedInputFreqReadOnly = value; NotifyPropertyChanged("IsUserDefinedInputFreqReadOnly"); }
        }

        private MLTextBox.Validation _inputFrequencyDividerType;
        public MLTextBox.Validation InputFrequencyDividerType
        {
            get { return _inputFrequencyDividerType; }
            set { _inputFrequencyDividerType = value; NotifyPropertyChanged("InputFrequencyDividerType"); }
        }
        /// <summary>
        /// Editable only when none of the four activity flags is set; each of those four setters
        /// announces this name.
        /// </summary>
        public bool IsDeviceSettingsEnabled => !IsSimulatingFromFile && !IsPhaseShifterProcessing && !IsCapturing && !IsContinuousCaptureProcessing;
        /// <summary>
        /// Depends only on capture state, so the settings button stays enabled during file
        /// simulation and phase-shifter work.
        /// </summary>
        public bool IsSettingsButtonEnabled => !IsCapturing && !IsContinuousCaptureProcessing;
        private string _playPauseImage = "/Images/Dark/PlayIconGray.png";
        /// <summary>
        /// While continuous capture runs, the setter ignores the value and stores the pause icon
        /// path; otherwise it stores what it is given.
        /// </summary>
        public string PlayPauseImage
        {
            get { return _playPauseImage; }
            set
            {
                _playPauseImage = IsContinuousCaptureProcessing ? "/Images/Dark/PauseIconGray.png" : value;
                NotifyPropertyChanged("PlayPauseImage");
            }
        }


        /// <summary>
        /// Phase-shifter activity disables device settings and most panels, so the setter announces
        /// every computed flag that reads it.
        /// </summary>
        private bool _isPhaseShifterProcessing;
        public bool IsPhaseShifterProcessing
        {
            get { return _isPhaseShifterProcessing; }
            set
            {
                _isPhaseShifterProcessing = value;
                NotifyPropertyChanged("IsPhaseShifterProcessing");
                NotifyPropertyChanged("IsDeviceSettingsEnabled");
                NotifyPropertyChanged("IsHorizontalSettingsEnabled");
                NotifyPropertyChanged("IsVerticalSettingsEnabled");
                NotifyPropertyChanged("IsOtherSettingsEnabled");
                NotifyPropertyChanged("IsFilterPanelEnabled");
                NotifyPropertyChanged("IsMeasurementsPanelEnabled");
                NotifyPropertyChanged("IsMeasurementsRecordsEnabled");
                NotifyPropertyChanged("IsFiltersTemplateTreeViewEnabled");
                NotifyPropertyChanged("IsPropertiesEnabled");
            }
        }

        private int _temp;
        public int Temperature
        {
            get { return _temp; }
            set { _temp = value; NotifyPropertyChanged("Temperature"); }
        }

        /// <summary>
        /// Starts empty. Replacing the collection raises PropertyChanged, while adding to it relies
        /// on the collection's own change events.
        /// </summary>
        private ObservableCollection<TemperatureEntry> _temps = new ObservableCollection<TemperatureEntry>();
        public ObservableCollection<TemperatureEntry> Temps
        {
            get { return _temps; }
            set { _temps = value; NotifyPropertyChanged("Temps"); }
        }

        /// <summary>
        /// Negative readings are clamped, e.g. -3.2 is stored as 0 while 1.5 stays 1.5.
        /// </summary>
        private double _aop;
        public double AOP
        {
            get { return _aop; }
            set
            {
                _aop = (value < 0) ? 0 : value;
                NotifyPropertyChanged("AOP");
            }
        }
        private int _firstOpticalChannelIndex;
        public int FirstOpticalChannelIndex
        {
            get { return _firstOpticalChannelIndex; }
            set { _firstOpticalChannelIndex = value; NotifyPropertyChanged("FirstOpticalChannelIndex"); }
        }
        private string _aopStatusBarLabelContent = "AOP (CH0)";
        public string AopStatusBarLabelContent
        {
            get { return _aopStatusBarLabelContent; }
            set { _aopStatusBarLabelContent = value; NotifyPropertyChanged("AopStatusBarLabelContent"); }
        }

        private string _statusBarMessageContent = "";
        public string StatusBarMessageContent
        {
            get { return _statusBarMessageContent; }
            set
            {
                _statusBarMessageContent = value;
                NotifyPropertyChanged("StatusBarMessageContent");
                NotifyPropertyChanged("StatusBarMessageVisibility");
            }
        }
        /// <summary>
        /// Collapsed only for an exactly empty message. A null message is not equal to "", so it
        /// yields Visible.
        /// </summary>
        public Visibility StatusBarMessageVisibility
        {
            get
            {
                return _statusBarMessageContent == "" ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private int _numberOfSessions;
        public int NumberOfSessions
        {
            get { return _numberOfSessions; }
            set { _numberOfSessions = value; NotifyPropertyChanged("NumberOfSessions"); }
        }
        /// <summary>
        /// On every set, even with an unchanged value, this first asks the device properties
        /// panel's configuration settings to update for CDR. Only then does it announce the flag
        /// and the lock-status visibility.
        /// </summary>
        private bool _isCDREnabled;
        public bool IsCDREnabled
        {
            get { return _isCDREnabled; }
            set
            {
                _isCDREnabled = value;
                MainController.GetManager().DevicePropertiesPanelObj.ConfigSettings.UpdateSettingsBasedOnCDR();
                NotifyPropertyChanged("IsCDREnabled");
                NotifyPropertyChanged("IsCDRLockStatusVisible");
            }
        }
        /// <summary>
        /// Lock flag per channel. Replacing the list announces the locked index and the displayed
        /// status and SNR derived from it; editing elements in place raises only the collection's
        /// own event.
        /// </summary>
        private ObservableCollection<bool> _cdrLock;
        public ObservableCollection<bool> CDRLock
        {
            get { return _cdrLock; }
            set
            {
                _cdrLock = value;
                NotifyPropertyChanged("CDRLock");
                NotifyPropertyChanged("CDRLockedChannelIndex");
                NotifyPropertyChanged("CDRDisplayedStatus");
                NotifyPropertyChanged("CDRDisplayedSNRValue");
            }
        }
        private ObservableCollection<double> _cdrSNRValues;
        public ObservableCollection<double> CDRSNRValues
        {
            get { return _cdrSNRValues; }
            set
            {
                _cdrSNRValues = value;
                NotifyPropertyChanged("CDRSNRValues");
                NotifyPropertyChanged("CDRDisplayedSNRValue");
            }
        }
        /// <summary>
        /// Index of the first channel that reports lock, or 0 when the list is null or nothing is
        /// locked. E.g. {false, true, true} gives 1, and {false, false} gives 0.
        /// </summary>
        public int CDRLockedChannelIndex
        {
            get
            {
                int index = (_cdrLock == null) ? -1 : _cdrLock.IndexOf(true); // Shall return -1 if no lock
                return (_cdrLock == null || index == -1) ? 0 : index;
            }
        }
        /// <summary>
        /// Reads the lock flag at CDRLockedChannelIndex. With no lock that index falls back to 0,
        /// so the result is element 0, which is false.
        /// </summary>
        public bool CDRDisplayedStatus
        {
            get
            {
                if (_cdrLock == null)
                {
                    return false;
                }
                else
                {
                    return _cdrLock[CDRLockedChannelIndex];
                }
            }
        }

        /// <summary>
        /// SNR of the channel chosen by lock, or 0 without an SNR list. E.g. lock {false, true}
        /// with SNR {10.5, 12.0} gives 12.0.
        /// </summary>
        public double CDRDisplayedSNRValue
        {
            get
            {
                if (_cdrSNRValues == null)
                {
                    return 0;
                }
                else
                {
                    return _cdrSNRValues[CDRLockedChannelIndex];
                }
            }
        }
        private ushort _cdrTemperature;
        public ushort CDRTemperature
        {
            get { return _cdrTemperature; }
            set { _cdrTemperature = value; NotifyPropertyChanged("CDRTemperature"); }
        }
        /// <summary>
        /// Needs both DC in the device configuration and CDR enabled on the app-wide controls
        /// instance; the HasDC handler and the IsCDREnabled setter announce it.
        /// </summary>
        public bool IsCDRLockStatusVisible => App.Context.DSODevice.ConfigurationData.HasDC && App.Context.Controls.IsCDREnabled;

        private bool _isPNQDoubledCheckboxVisible = true;
        public bool IsPNQDoubledCheckboxVisible
        {
            get { return _isPNQDoubledCheckboxVisible; }
            set { _isPNQDoubledCheckboxVisible = value; NotifyPropertyChanged("IsPNQDoubledCheckboxVisible"); }
        }

        public bool IsHorizontalSettingsEnabled => !IsSimulatingFromFile && !IsPhaseShifterProcessing && !IsCapturing && !IsContinuousCaptureProcessing;
        /// <summary>
        /// Unlike the computed flags around it, this one is stored and only changes through its own
        /// setter.
        /// </summary>
        private bool _isVerticalSettingsEnabled = true;
        public bool IsVerticalSettingsEnabled
        {
            get { return _isVerticalSettingsEnabled; }
            set { _isVerticalSettingsEnabled = value; NotifyPropertyChanged("IsVerticalSettingsEnabled"); }
        }

        // Unlike the panels below, stays enabled through continuous capture, whose loop draws each
        // capture in the mode chosen at that moment.
        public bool IsOtherSettingsEnabled => (!IsPhaseShifterProcessing && !IsCapturing || IsContinuousCaptureProcessing);
        /// <summary>
        /// Each of these panel flags is true only while no phase-shifter work, single capture or
        /// continuous capture is active; file simulation does not affect them.
        /// </summary>
        public bool IsFilterPanelEnabled => !IsPhaseShifterProcessing && !IsCapturing && !IsContinuousCaptureProcessing;
        public bool IsFiltersTemplateTreeViewEnabled => !IsPhaseShifterProcessing && !IsCapturing && !IsContinuousCaptureProcessing;
        public bool IsMeasurementsPanelEnabled => !IsPhaseShifterProcessing && !IsCapturing && !IsContinuousCaptureProcessing;
        public bool IsMeasurementsRecordsEnabled => !IsPhaseShifterProcessing && !IsCapturing && !IsContinuousCaptureProcessing;
        public bool IsPropertiesEnabled => !IsPhaseShifterProcessing && !IsCapturing && !IsContinuousCaptureProcessing;


        /// <summary>
        /// Disables device and horizontal settings and autoscale, and forces the input frequency
        /// read-only. Apply/Cancel is only forced Hidden the next time ApplyCancelVisible is set.
        /// </summary>
        private bool _isSimulatingFromFile;
        public bool IsSimulatingFromFile
        {
            get { return _isSimulatingFromFile; }
            set
            {
                _isSimulatingFromFile = value;
                NotifyPropertyChanged("IsSimulatingFromFile");
                NotifyPropertyChanged("IsDeviceSettingsEnabled");
                NotifyPropertyChanged("IsHorizontalSettingsEnabled");
                NotifyPropertyChanged("IsUserDefinedInputFreqReadOnly");
                NotifyPropertyChanged("IsAutoScaleButtonEnabled");
            }
        }
        /// <summary>
        /// Set by ProcessingEngine_PropertyChanged from the engine; the setter announces every
        /// computed enable flag that reads it.
        /// </summary>
        private bool _isCapturing;
        public bool IsCapturing
        {
            get { return _isCapturing; }
            set
            {
                _isCapturing = value;
                NotifyPropertyChanged("IsCapturing");
                NotifyPropertyChanged("IsDeviceSettingsEnabled");
                NotifyPropertyChanged("IsHorizontalSettingsEnabled");
                NotifyPropertyChanged("IsVerticalSettingsEnabled");
                NotifyPropertyChanged("IsOtherSettingsEnabled");
                NotifyPropertyChanged("IsFilterPanelEnabled");
                NotifyPropertyChanged("IsMeasurementsPanelEnabled");
                NotifyPropertyChanged("IsMeasurementsRecordsEnabled");
                NotifyPropertyChanged("IsFiltersTemplateTreeViewEnabled");
                NotifyPropertyChanged("IsPropertiesEnabled");
                NotifyPropertyChanged("IsSettingsButtonEnabled");
                NotifyPropertyChanged("IsAutoScaleButtonEnabled");
            }
        }
        /// <summary>
        /// Plain flag with no notification, so bindings do not refresh when it changes.
        /// </summary>
        private bool _aopLevel = true;
        public bool AOPLevel
        {
            get { return _aopLevel; }
            set { _aopLevel = value; }
        }
        /// <summary>
        /// Announces the flags that read it. PlayPauseImage is not among them, so set that property
        /// after this one to get the pause icon.
        /// </summary>
        private bool _isContinuousCaptureProcessing;
        public bool IsContinuousCaptureProcessing
        {
            get { return _isContinuousCaptureProcessing; }
            set
            {
                _isContinuousCaptureProcessing = value;
                NotifyPropertyChanged("IsContinuousCaptureProcessing");
                NotifyPropertyChanged("IsDeviceSettingsEnabled");
                NotifyPropertyChanged("IsHorizontalSettingsEnabled");
                NotifyPropertyChanged("IsOtherSettingsEnabled");
                NotifyPropertyChanged("IsFilterPanelEnabled");
                NotifyPropertyChanged("IsMeasurementsPanelEnabled");
                NotifyPropertyChanged("IsMeasurementsRecordsEnabled");
                NotifyPropertyChanged("IsFiltersTemplateTreeViewEnabled");
                NotifyPropertyChanged("IsPropertiesEnabled");
                NotifyPropertyChanged("IsSettingsButtonEnabled");
                NotifyPropertyChanged("IsAutoScaleButtonEnabled");
            }
        }

        /// <summary>
        /// Public field with no change notification.
        /// </summary>
        public bool PhaseShifterErrorOccured;

        private bool _isInitiallySimulating;
        public bool IsInitiallySimulating
        {
            get { return _isInitiallySimulating; }
            set { _isInitiallySimulating = value; NotifyPropertyChanged("IsInitiallySimulating"); }
        }

        /// <summary>
        /// Light theme gives suffix W and the Dark/ folder, any other theme gives B and Light/;
        /// ImagePrefixInversed swaps the folders. None of these are announced when the theme
        /// changes.
        /// </summary>
        public string ImageSuffix => (_context.UserSettings.Theme != ML.MLThemes.Themes.Light) ? "B" : "W";
        public string ImagePrefix => "/Images/" + ((_context.UserSettings.Theme == ML.MLThemes.Themes.Light) ? "Dark/" : "Light/");
        public string ImagePrefixInversed => "/Images/" + ((_context.UserSettings.Theme != ML.MLThemes.Themes.Light) ? "Dark/" : "Light/");

        private double _fontSize = 12;
        /// <summary>
        /// Like FontWeight below, the setter raises no notification, so a change shows only where
        /// the value is read again.
        /// </summary>
        public double FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }
        private FontWeight _fontWeight = FontWeights.Medium;
        public FontWeight FontWeight
        {
            get { return _fontWeight; }
            set { _fontWeight = value; }
        }

        private bool _enableMainContext;
        /// <summary>
        /// Its setter announces the change, unlike the flag below.
        /// </summary>
        public bool EnableMainContext
        {
            get { return _enableMainContext; }
            set
            {
                _enableMainContext = value;
                NotifyPropertyChanged("EnableMainContext");
            }
        }
        private bool _updateStatusbarAOPValue = true;

        /// <summary>
        /// No notification; callers read it when needed.
        /// </summary>
        public bool UpdateStatusbarAOPValue
        {
            get { return _updateStatusbarAOPValue; }
            set { _updateStatusbarAOPValue = value; }
        }
    }
}
