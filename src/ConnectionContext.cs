/*
 * Holds the shared state for one connection to the device and the values the UI binds to. A
 * Connect overload builds a Device, hooks the ControlsProperties handlers to its events and runs
 * Device.Connect on the WPF dispatcher. Most paths then restore line rate, pattern, sampling and
 * averaging settings from the front entry of DeviceHistory, and the ip/port path also recomputes
 * the samples-per-symbol and hardware-average limits shown in the horizontal settings panel.
 * Connection history is kept in an XML file under App.AppFolder, and UpdateWavelength and
 * SetCorrectAOPLevel load per-channel gain and calibration factors into the device configuration.
 * Many methods reach this object again through App.Context, so they assume this instance is
 * App.Context.
 */
using ML;
using ML.PropertyGridEditors;
using Fenlato.DSO.DotNet;
using Fenlato.DSO.DotNet.SystemFramework;
using DSOGen3.CustomEditors;
using DSOGen3.Sections;
using DSOGen3.Wrappers;
using Syncfusion.UI.Xaml.TreeView.Engine;
using Syncfusion.Windows.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Xml.Serialization;
using Application = System.Windows.Application;
using DSOGen3.Converters;

namespace DSOGen3
{
    /// <summary>
    /// Raises PropertyChanged for the few members that notify, and forwards device connection
    /// changes through its own events. Most other state is read and written directly on
    /// DSODevice.ConfigurationData.
    /// </summary>
    public class ConnectionContext : INotifyPropertyChanged
    {

        #region Events

        /// <summary>
        /// Handlers get the new connection state. DSODevice_OnConnectionStatusChanged raises it
        /// only after it has updated this object's state.
        /// </summary>
        public delegate void ConnectionStatusChanged(bool connected);
        /// <summary>
        /// In this class it is raised only by ConfigureDevice, and always with true.
        /// </summary>
        public delegate void DeviceStatusChanged(bool ready);
        /// <summary>
        /// The event arguments are built with the old and the new enabled-channel count, in that
        /// order.
        /// </summary>
        public delegate void OnEnabledChannelChangedHandler(object sender, EnabledChannelChangedEventArgs e);


        // Event for ConnectionStatus change
        public event ConnectionStatusChanged OnConnectionStatusChanged;
        // Event for DeviceStatus change
        public event DeviceStatusChanged OnDeviceStatusChanged;
        // Event for PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call this
        /// with no argument and report itself.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Raised only from the EnabledChannels setter, and only when the value really changes,
        /// after the new count has been written to the device.
        /// </summary>
        public event OnEnabledChannelChangedHandler OnEnabledChannelChanged;
        #endregion

        #region Private

        /// <summary>
        /// Index 0 holds the most recently used entry, because AddDeviceHistory inserts at the
        /// front. Every Connect path that restores settings reads _deviceHistory[0], so the list
        /// needs at least one entry before those paths run.
        /// </summary>
        private ObservableCollection<DeviceHistoryEntry> _deviceHistory = new ObservableCollection<DeviceHistoryEntry>();
        /// <summary>
        /// Stays null until a Connect call succeeds. After that it is the same collection object as
        /// DSODevice.ProcessingEngine.FiltersTemplates, not a copy.
        /// </summary>
        private ObservableCollection<FiltersTemplate> _filtersTemplate;
        /// <summary>
        /// Plain storage for the property grid's selected item; changes raise no notification.
        /// </summary>
        private PropertyItem selectedPropertyItem;
        /// <summary>
        /// Created once in the constructor and never replaced, so handlers subscribed to it stay
        /// valid across reconnects.
        /// </summary>
        private ControlsProperties _controlsProperties;

        /// <summary>
        /// Set from outside this class; the LatestSignal setter is the only place here that clears
        /// it.
        /// </summary>
        private bool _isLatestSignalDirty;
        /// <summary>
        /// After ProcessEachNewSignal, this will contain the last signal
        /// </summary>
        private Signal _latestSignal;

        /// <summary>
        /// Assigned only by the ip/port Connect overload. FillSupportedPatterns and both limit
        /// methods use it without a check, while UpdateHorizontalSettingsLimits returns early while
        /// it is null.
        /// </summary>
        private MainController mc;

        #endregion
        #region Public

        public bool DefaultSSPRQ = false;
        /// <summary>
        /// The setter raises PropertyChanged for DeviceHistory. IpAddressHistory is derived from
        /// this list, but only LoadDeviceHistory raises a notification for it.
        /// </summary>
        public ObservableCollection<DeviceHistoryEntry> DeviceHistory
        {
            get
            {
                return _deviceHistory;
            }
            set
            {
                _deviceHistory = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceHistory"));
            }
        }
        /// <summary>
        /// Read-only. It is null until a Connect assigns the device engine's template collection.
        /// </summary>
        public ObservableCollection<FiltersTemplate> FiltersTemplates
        {
            get
            {
                return _filtersTemplate;
            }
        }

        /// <summary>
        /// Created on the first InitializeCustomEditorsCollection call, then cleared and refilled
        /// on every later call.
        /// </summary>
        public CustomEditorCollection CustomEditorCollection { get; set; }
        /// <summary>
        /// Wraps the static hidePropertyItems field, so every instance shares the same list, and
        /// the setter replaces it for all of them.
        /// </summary>
        public ObservableCollection<String> HidePropertyItems
        {
            get { return hidePropertyItems; }
            set { hidePropertyItems = value; }
        }
        /// <summary>
        /// No change notification, so bindings do not see updates made in code.
        /// </summary>
        public PropertyItem SelectedPropertyItem
        {
            get { return selectedPropertyItem; }
            set { selectedPropertyItem = value; }
        }

        /// <summary>
        /// Starts at GridLength.Auto. The setter does not notify, so a bound column only picks up
        /// the value when it reads it again.
        /// </summary>
        private GridLength propertyNameColumnDefinition = GridLength.Auto;
        public GridLength PropertyNameColumnDefinition
        {
            get
            {
                return propertyNameColumnDefinition;
            }
            set
            {
                propertyNameColumnDefinition = value;
            }
        }

        /// <summary>
        /// Replaced by each Connect call and null before the first one. IsConnected checks for null
        /// before reading it.
        /// </summary>
        public Device DSODevice { get; set; }
        /// <summary>
        /// Static, so the value is shared by every ConnectionContext and outlives any single
        /// connection.
        /// </summary>
        public static string SimulationFilePath { get; set; }
        public static string SimulationFileName { get; set; }
        /// <summary>
        /// Connect overwrites SignalCoding from the history entry. That value then picks TargetBER
        /// and is passed to the CtleTypeEditor built by InitializeCustomEditorsCollection.
        /// </summary>
        public UserSettings UserSettings { get; set; } = new UserSettings();
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// Exposes the ControlsProperties instance created in the constructor. No setter, so the
        /// instance cannot be swapped out.
        /// </summary>
        public ControlsProperties Controls
        {
            get
            {
                return _controlsProperties;
            }
        }

        /// <summary>
        /// Raw access to the flag. Setting LatestSignal resets it to false, but setting this
        /// property does not touch the signal.
        /// </summary>
        public bool IsLatestSignalDirty
        {
            get
            {
                return _isLatestSignalDirty;
            }
            set
            {
                _isLatestSignalDirty = value;
            }
        }

        /// <summary>
        /// The setter clears the dirty flag before storing the value, so once a new signal is in
        /// place the flag always reads false.
        /// </summary>
        public Signal LatestSignal
        {
            get
            {
                return _latestSignal;
            }
            set
            {
                // After updating the signal, it's not dirty anymore
                _isLatestSignalDirty = false;
                _latestSignal = value;
            }
        }

        /// <summary>
        /// Converters
        /// </summary>
        public PatternContentConverter PatternModeConverter = new PatternContentConverter();
        /// <summary>
        /// Each converter is a single instance shared by every binding that uses it.
        /// PatternModeConverter, declared above, is the one FillSupportedPatterns attaches to the
        /// pattern combo box.
        /// </summary>
        public InputFreqToString InputFreqConverter = new InputFreqToString();
        public InputFreqTextBoxConverter InputFreqTextBoxConverter = new InputFreqTextBoxConverter();
        public ModeConverter SignalCodingConverter = new ModeConverter();
        public CaptureModeConverter CaptureModeConverter = new CaptureModeConverter();
        public VisibleHiddenConverter VisibilityToHiddenConverter = new VisibleHiddenConverter();
        /// <summary>
        /// Same converter type as the previous field, with Invert set to true.
        /// </summary>
        public VisibleHiddenConverter VisibilityToHiddenInvertedConverter = new VisibleHiddenConverter()
        {
            Invert = true
        };
        public VisibilityConverter VisibilityToCollapsedConverter = new VisibilityConverter();
        /// <summary>
        /// Same converter type as the previous field, with Inverted set to true.
        /// </summary>
        public VisibilityConverter VisibilityToCollapsedInvertedConverter = new VisibilityConverter()
        {
            Inverted = true
        };
        public ReverseValueConverter ReverseValueConverter = new ReverseValueConverter();
        public CaptureStatusToStringConverter CaptureStatusToStringConverter = new CaptureStatusToStringConverter();
        public CaptureStatusToColorConverter CaptureStatusToColorConverter = new CaptureStatusToColorConverter();
        public IntToStringConverter IntToStringConverter = new IntToStringConverter();
        public ChannelToIntConverter ChannelIntConverter = new ChannelToIntConverter();
        /// <summary>
        /// This instance and the next one differ only in CheckType: this one checks against
        /// Visibility, the next against bool.
        /// </summary>
        public DeviceFeaturesConverter DeviceFeaturesVisConverter = new DeviceFeaturesConverter
        {
            CheckType = typeof(Visibility)
        };
        public DeviceFeaturesConverter DeviceFeaturesEnableConverter = new DeviceFeaturesConverter
        {
            CheckType = typeof(bool)
        };
        public BoolToModesConverter BoolToModesConverter = new BoolToModesConverter();
        /// <summary>
        /// Selected measurements
        /// </summary>
        public MeasurementsModel Measurements = new MeasurementsModel();
        /// <summary>
        /// Signal names picked for measurement; nothing in this class adds to it or reads it.
        /// </summary>
        public List<string> SelectedSignalsForMeasurements = new List<string>();
        /// <summary>
        /// Maps each selected measurement item to its per-signal measurement entries.
        /// </summary>
        public Dictionary<MeasurementItemUI, List<SignalMeasurement>> SelectedMeasurements = new Dictionary<MeasurementItemUI, List<SignalMeasurement>>();

        /// <summary>
        /// Filter parameter sets kept by callers; nothing in this class changes the list.
        /// </summary>
        public List<BaseFilterParams> DirtyFilterParamsList = new List<BaseFilterParams>();
        // Simulation file reference, only to be set when using simulation mode
        public SimulationModel SimulationConfig = new SimulationModel();
        /// <summary>
        /// List of device's available wavelengths
        /// </summary>
        public List<OToEWavelength> AvailableWavelengths { get; } = new List<OToEWavelength>() { OToEWavelength.MULTI_MODE_850nm, OToEWavelength.SINGLE_MODE_1310nm };
        /// <summary>
        /// List of available input signal rates
        /// </summary>
        public List<double> AvailableRates { get; } = new List<double>() { 106.25, 53.125, 26.5625, 25.78125, 25.0, 14.025, 14, 13.64, 10.709, 10.625, 10.3125, 10.0, 1.244 };
        /// <summary>
        /// List of available input signal rates for CDR mode
        /// </summary>
        public List<double> AvailableRatesCDR { get; } = new List<double>() { 53.125, 26.5625 };
        /// <summary>
        /// List of available rates expressed as a function (derived) of the signal rate
        /// </summary>
        public List<string> AvailableInputFrequencies { get; } = new List<string>() { "Rate/8", "Rate/16", "Rate/32", "Rate/64", "Rate/128", "Rate/256", "Rate/512", "Rate/1024", "User-Defined" };
        /// <summary>
        /// List of available rates expressed as a function (derived) of the signal rate
        /// </summary>
        public List<string> AvailableInputFrequenciesCDR { get; } = new List<string>() { "Rate/8", "Rate/16", "Rate/32" };
        /// <summary>
        /// List of patterns supported by the device
        /// </summary>
        public ObservableCollection<PATTERN> SupportedPatterns { get; } = new ObservableCollection<PATTERN>();

        /// <summary>
        /// These patterns are left out of SupportedPatterns unless FillSupportedPatterns is called
        /// with allowEvenPatterns true.
        /// </summary>
        private List<PATTERN> evenPatterns = new List<PATTERN>() { PATTERN.Pattern254, PATTERN.Pattern1022, PATTERN.Pattern4094, PATTERN.Pattern16382, PATTERN.Pattern65534 };

        /// <summary>
        /// Measurement items listed as optical-only; the list is not used for filtering inside this
        /// class.
        /// </summary>
        public List<MeasurementItemUI> OpticalOnlyMeasurementsList = new List<MeasurementItemUI>() { MeasurementItemUI.Mean, MeasurementItemUI.OMA_Outer, MeasurementItemUI.ER, MeasurementItemUI.TDECQ, MeasurementItemUI.TDECQ1 };
        /// <summary>
        /// Measurement items listed as electrical-only, kept next to the optical list.
        /// </summary>
        public List<MeasurementItemUI> ElectricalOnlyMeasurementsList = new List<MeasurementItemUI>() { MeasurementItemUI.VrmsElec, MeasurementItemUI.AC_RMS };

        /// <summary>
        /// Default line rate, in the same units as the 26.5625 entry in AvailableRates.
        /// </summary>
        public double DefaultLineRate = 26.5625;
        public SignalCodingEnum DefaultSignalCoding = SignalCodingEnum.NRZ;
        public int DefaultPatternLength = 127;
        /// <summary>
        /// 16384 * 8 = 131072 entries.
        /// </summary>
        public int DefaultCaptureDataLength = 16384 * 8;
        /// <summary>
        /// Each Connect overload overwrites this with the device's samplesPerBit right after the
        /// Device is created.
        /// </summary>
        public int DefaultSamplesPerBit = 1032;
        /// <summary>
        /// Starts at 1. When the device reports that it is connected, this field is set straight
        /// from the device, which skips the setter and its event.
        /// </summary>
        private int _enabledChannels = 1;

        #endregion

        #region Constructor
        /// <summary>
        /// Nothing here touches a device. DSODevice stays null until a Connect call.
        /// </summary>
        public ConnectionContext()
        {
            // Takes a reference back to this context. It has to exist before any Connect, because
            // Connect subscribes its ConfigurationData_PropertyChanged and
            // ProcessingEngine_PropertyChanged handlers to device events.
            _controlsProperties = new ControlsProperties(this);
            // Create a converter

            PatternContentConverter converter = new PatternContentConverter();
        }
        #endregion

        #region DeviceHistorySaveAndLoad
        /// <summary>
        /// Reads one saved DeviceHistoryEntry from an XML file. Only an exactly empty file gets its
        /// own message; other bad content fails inside XmlSerializer, and both cases reach the
        /// caller through the rethrow.
        /// </summary>
        public DeviceHistoryEntry LoadDeviceConfigurations(string filePath)
        {
            try
            {
                string xmlString = System.IO.File.ReadAllText(filePath);

                // Only a zero-length string matches. Whitespace-only content goes on to the
                // deserializer and fails there.
                if (xmlString == "")
                {
                    throw new Exception("The desired file is empty!");
                }
                else
                {
                    StringReader stringReader = new StringReader(xmlString);
                    // The serializer is built for DeviceHistoryEntry alone, so the root element in
                    // the file has to match that type.
                    XmlSerializer serializer = new XmlSerializer(typeof(DeviceHistoryEntry));

                    DeviceHistoryEntry device = (DeviceHistoryEntry)serializer.Deserialize(stringReader);


                    return device;
                }
            }
            catch (Exception ex)
            {
                // Any read, deserialization or empty-file exception goes back to the caller.
                // Nothing is swallowed.
                throw ex;
            }

        }
        /// <summary>
        /// Writes one entry as XML to the given path. StreamWriter creates the file or overwrites
        /// it, and the using block flushes and closes it even if Serialize throws.
        /// </summary>
        public void SaveDeviceConfigurations(string filePath, DeviceHistoryEntry history)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DeviceHistoryEntry));


                using (StreamWriter stream = new StreamWriter(filePath))
                {
                    serializer.Serialize(stream, history);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Fills DeviceHistory from connectionhistory.xml in App.AppFolder. A missing or empty file
        /// gives an empty list instead of an error, but malformed XML throws from Deserialize.
        /// </summary>
        public void LoadDeviceHistory()
        {
            // Load the connection history

            string devicesFile = System.IO.Path.Combine(App.AppFolder, "connectionhistory.xml");
            // With no file yet, this starts a fresh empty history. Assigning through the property
            // raises PropertyChanged.
            if (!File.Exists(devicesFile))
            {
                DeviceHistory = new ObservableCollection<DeviceHistoryEntry>();
            }
            else
            {
                string xmlString = System.IO.File.ReadAllText(devicesFile);
                if (xmlString == "")
                {
                    // The early return skips the IpAddressHistory notification raised further
                    // down.
                    DeviceHistory = new ObservableCollection<DeviceHistoryEntry>();
                    return;
                }
                StringReader stringReader = new StringReader(xmlString);
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<DeviceHistoryEntry>));

                DeviceHistory = (ObservableCollection<DeviceHistoryEntry>)serializer.Deserialize(stringReader);
                // IpAddressHistory is computed from the new list, so bound views get a
                // notification here to read it again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IpAddressHistory"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DeviceHistory"));

            }
        }
        /// <summary>
        /// Writes the whole list, in its current order, to the same file LoadDeviceHistory reads,
        /// replacing what was there. Index 0 therefore stays the most recent entry across restarts.
        /// </summary>
        public void SaveDeviceHistory()
        {
            // Save the connection history

            string devicesFile = System.IO.Path.Combine(App.AppFolder, "connectionhistory.xml");
            XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<DeviceHistoryEntry>));


            using (StreamWriter stream = new StreamWriter(devicesFile))
            {
                serializer.Serialize(stream, _deviceHistory);
            }
        }

        /// <summary>
        /// Builds a new list on every read, with one address per history entry, most recent first.
        /// </summary>
        public List<string> IpAddressHistory
        {
            get
            {
                return _deviceHistory.Select(dh => dh.IpAddress).ToList();
            }
        }        

        /// <summary>
        /// Moves a matching entry to the front or adds a new one there. Matching is by IpAddress
        /// string equality. Example: with [A, B, C] and a new B2 that has B's address, overwrite
        /// false gives [B, A, C], keeping the stored settings, and overwrite true gives [B2, A, C].
        /// An address not in the list is simply inserted at index 0.
        /// </summary>
        public void AddDeviceHistory(DeviceHistoryEntry historyEntry, bool overwrite = false)
        {
            // FirstOrDefault stops at the first match, so if the list already holds duplicate
            // addresses, only the earliest one is moved.
            DeviceHistoryEntry hist = _deviceHistory.FirstOrDefault(dh => dh.IpAddress.Equals(historyEntry.IpAddress));
            if (hist != null)
            {
                //overwrite previous config, if already selected
                _deviceHistory.Remove(hist);
                // The ObservableCollection raises its own change events for this Remove and
                // Insert; no PropertyChanged is raised for DeviceHistory.
                _deviceHistory.Insert(0, overwrite ? historyEntry : hist);
            }
            else
            {
                _deviceHistory.Insert(0, historyEntry);
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Rebuilds SupportedPatterns from every value of the PATTERN enum, leaving out the ones in
        /// evenPatterns unless allowEvenPatterns is true. It then rebinds the pattern combo box to
        /// this list through PatternModeConverter, so mc has to be set first.
        /// </summary>
        private void FillSupportedPatterns(bool allowEvenPatterns)
        {
            SupportedPatterns.Clear();
            // Enum.GetValues returns the values sorted by their underlying numeric value, and that
            // sets the order in the combo box.
            foreach (PATTERN pattern in Enum.GetValues(typeof(PATTERN)))
            {
                if (!evenPatterns.Contains(pattern) || allowEvenPatterns)
                {
                    SupportedPatterns.Add(pattern);
                }
            }
            // Creates a new Binding on every call, so the combo box is rebound each time instead
            // of relying on collection change events alone.
            mc.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.SetBinding(MLComboBox.ItemsSourceProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("SupportedPatterns"),
                Converter = PatternModeConverter
            });
        }
        /// <summary>
        /// Euclid's algorithm by recursion. Example: GetGCD(12, 8) calls GetGCD(8, 4), then
        /// GetGCD(4, 0), which returns 4.
        /// </summary>
        private long GetGCD(long a, long b)
        {
            return b == 0 ? a : (GetGCD(b, a % b));
        }
        /// <summary>
        /// Divides before multiplying to keep the intermediate value small. Example: GetLCM(12, 8)
        /// = (12 / 4) * 8 = 24. If a is 0, GetGCD returns b and the result is 0.
        /// </summary>
        private long GetLCM(long a, long b)
        {
            return (a / GetGCD(a, b)) * (b);
        }

        /// <summary>
        /// Recalculates both horizontal limits and pushes the clamped values back into the panel.
        /// It does nothing until the ip/port Connect has set mc. The hardware average input is
        /// capped at 8, the same ceiling that UpdateHardwareAveragesLimit applies.
        /// </summary>
        public void UpdateHorizontalSettingsLimits(bool usePhaseShifter, int patternLength, int nbOfHardwareAverages)
        {
            if (mc is null)
                return;

            if (nbOfHardwareAverages > 8)
            {
                nbOfHardwareAverages = 8;
            }

            // The samples-per-symbol limit is computed from the averages count first. The panel
            // then clamps its value, and the averages limit is computed from that clamped value,
            // which is read back from the panel. Swapping these steps would size each limit from a
            // value that has not been adjusted yet.
            UpdateSamplesPerSymbolLimit(usePhaseShifter, patternLength, nbOfHardwareAverages);
            mc.HorizontalSettingsPanelObj.UpdateNumberOfSteps(mc.HorizontalSettingsPanelObj.ntbSamplesPerSymbol, (long)mc.HorizontalSettingsPanelObj.ntbSamplesPerSymbol.Value);
            UpdateHardwareAveragesLimit(usePhaseShifter, patternLength, (long)mc.HorizontalSettingsPanelObj.ntbSamplesPerSymbol.Value);
            mc.HorizontalSettingsPanelObj.UpdateNumberOfHardwareAverages(mc.HorizontalSettingsPanelObj.ntbNbOfHWAverages, (int)mc.HorizontalSettingsPanelObj.ntbNbOfHWAverages.Value);
    
        }
        /// <summary>
        /// Sets Controls.MaxSamplesPerSymbol from the device's sample budget divided by pattern
        /// length, channels, averages and a factor of 2. The pattern length counts twice when it is
        /// odd. If not even one sample per symbol fits, averaging is reset to 1 in the panel and
        /// the limit is computed again.
        /// </summary>
        public void UpdateSamplesPerSymbolLimit(bool usePhaseShifter, int patternLength, int nbOfHardwareAverages)
        {
            if (nbOfHardwareAverages > 8)
            {
                nbOfHardwareAverages = 8;
            }

            // nhz is the line rate times 1000 divided by the input frequency, truncated to a whole
            // number. Example: LineRate 26.5625 and InputFrequency 3320.3125 give 26562.5 /
            // 3320.3125 = 8. It must not be 0, because the next lines divide by it.
            long nhz = (long)((App.Context.DSODevice.ConfigurationData.LineRate * 1000) / App.Context.DSODevice.ConfigurationData.InputFrequency);
            long ilcm = GetLCM(App.Context.DSODevice.ConfigurationData.PatternLength, nhz);

            // For pattern length L and nhz n, ilcm / n = L / gcd and L * n / ilcm = gcd, so the
            // product tested below is L itself. Example: L = 127, n = 8 gives ilcm 1016,
            // temp1Signals 127, temp 1, and the product 127 is odd.
            int temp1Signals = (int)(ilcm / nhz);
            int temp = (int)((App.Context.DSODevice.ConfigurationData.PatternLength * nhz) / ilcm);
            bool isPatternLengthOdd = (temp1Signals * temp) % 2 != 0;

            // Example: MaxNumberOfSamples 1000000, patternLength 127 (odd, so doubled), 4 channels
            // and 8 averages give 127 * 2 * 4 * 2 * 8 = 16256, and 1000000 / 16256 rounds down to
            // 61.
            int maxSamplesPerSymbolCount = (int)Math.Floor((double)DSODevice.ConfigurationData.MaxNumberOfSamples / (patternLength * (isPatternLengthOdd ? 2 : 1) * DSODevice.ConfigurationData.ChannelCount * 2 * nbOfHardwareAverages));
            // A result of 0 means even one sample per symbol does not fit with the current
            // averaging. Retrying with averaging at 1 can still give 0 if the pattern alone is too
            // long.
            if (maxSamplesPerSymbolCount == 0)
            {
                // this means the pattern and DSP sampling rate is too big 
                // resets the hardware average to 1

                nbOfHardwareAverages = 1;
                mc.HorizontalSettingsPanelObj.UpdateNumberOfHardwareAverages(mc.HorizontalSettingsPanelObj.ntbNbOfHWAverages, nbOfHardwareAverages);

                // recalculate the count with the hardware average adjusted

                maxSamplesPerSymbolCount = (int)Math.Floor((double)DSODevice.ConfigurationData.MaxNumberOfSamples / (patternLength * (isPatternLengthOdd ? 2 : 1) * DSODevice.ConfigurationData.ChannelCount * 2 * nbOfHardwareAverages));
            }

            // When the phase shifter is in use, the limit never goes above 4095; without it the
            // computed count is used as is.
            Controls.MaxSamplesPerSymbol = maxSamplesPerSymbolCount > 4095 && usePhaseShifter ? 4095 : maxSamplesPerSymbolCount;
        }

        /// <summary>
        /// Mirrors UpdateSamplesPerSymbolLimit, but solves for the hardware-average count from a
        /// given samples-per-symbol value and sets Controls.MaxHardwareAverages. The result is
        /// capped at 8.
        /// </summary>
        public void UpdateHardwareAveragesLimit(bool usePhaseShifter, int patternLength, long sps)
        {
            long nhz = (long)((App.Context.DSODevice.ConfigurationData.LineRate * 1000) / App.Context.DSODevice.ConfigurationData.InputFrequency);
            long ilcm = GetLCM(App.Context.DSODevice.ConfigurationData.PatternLength, nhz);

            int temp1Signals = (int)(ilcm / nhz);
            int temp = (int)((App.Context.DSODevice.ConfigurationData.PatternLength * nhz) / ilcm);
            bool isPatternLengthOdd = (temp1Signals * temp) % 2 != 0;


            // Example: with the same budget, pattern 127 (doubled), sps 61 and 4 channels: 127 * 2
            // * 61 * 4 * 2 = 123952, and 1000000 / 123952 rounds down to 8.
            int maxHardwareAveragesCount = (int)Math.Floor((double)DSODevice.ConfigurationData.MaxNumberOfSamples / (patternLength * (isPatternLengthOdd ? 2 : 1) * sps * DSODevice.ConfigurationData.ChannelCount * 2));
            // A result of 0 means the current samples per symbol leave no room for even one
            // average, so the panel's samples per symbol is dropped to 1 and the count is computed
            // again.
            if (maxHardwareAveragesCount == 0)
            {
                // this means the sps is too big
                // adjust to a minimum sps of 1 

                sps = 1;
                mc.HorizontalSettingsPanelObj.UpdateNumberOfSteps(mc.HorizontalSettingsPanelObj.ntbSamplesPerSymbol, sps);



                // Adjust the smaples per symbol based on the new maxHardwareAveragesCount
                maxHardwareAveragesCount = (int)Math.Floor((double)DSODevice.ConfigurationData.MaxNumberOfSamples / (patternLength * (isPatternLengthOdd ? 2 : 1) * sps * DSODevice.ConfigurationData.ChannelCount * 2));
            }


            // Whatever the sample budget allows, no more than 8 hardware averages are offered.
            if (maxHardwareAveragesCount > 8)
            {
                maxHardwareAveragesCount = 8;
            }

            Controls.MaxHardwareAverages = maxHardwareAveragesCount;
        }

        /// <summary>
        /// Walks a filter template tree depth first and calls SetDirty on every node except the
        /// root, which has no Parent.
        /// </summary>
        private void setFiltersDirty(FiltersTemplate filtersTemplate)
        {
            if (filtersTemplate.Parent != null)
            {
                filtersTemplate.FilterParameters.SetDirty();
            }
            foreach (var item in filtersTemplate.Children)
            {
                setFiltersDirty(item);
            }


        }

        /// <summary>
        /// Switches every active channel to the given wavelength. For each channel it loads gain
        /// controls, SIRC and DCA vectors and A/B calibration factors, falling back to the
        /// receiver's default wavelength when the requested one has no gains. Missing calibration
        /// factors (NaN) get fixed defaults. It returns at once when the wavelength is already
        /// selected.
        /// </summary>
        public void UpdateWavelength(OToEWavelength wavelength)
        {
            if (DSODevice.ConfigurationData.SelectedWavelength == wavelength) return;
            // For a wavelength whose numeric enum value is above 1310, an empty first
            // pulse-response tap is seeded with four one-element arrays holding 1, main tap 0 and
            // normalize factor 1. A pulse response that already has data is left alone.
            if ((int)wavelength > 1310 && App.Context.DSODevice.ProcessingEngine.PulseResponseFilterParams.Taps[0].PulseResponse.Count == 0)
            {
                App.Context.DSODevice.ProcessingEngine.PulseResponseFilterParams.Taps[0].PulseResponse = new List<double[]>()
                {
                    new double[] {1},
                    new double[] {1},
                    new double[] {1},
                    new double[] {1}
                };
                App.Context.DSODevice.ProcessingEngine.PulseResponseFilterParams.MainTap = 0;
                App.Context.DSODevice.ProcessingEngine.PulseResponseFilterParams.NormalizeFactor = 1;
            }
            DSODevice.ConfigurationData.SelectedWavelength = wavelength;
            double[][] ampilificationVector;
            double[] dcaVector;
            // Sized for at most four channels: three SIRC rows per channel (12 in total) and one
            // DCA vector per channel. Slots for skipped channels stay null when the arrays are
            // stored.
            double[][] sirc = new double[12][];
            double[][] dca = new double[4][];
            for (int i = 0; i < App.Context.DSODevice.ConfigurationData.ChannelCount; i++)
            {
                // Disable unused lanes
                if (!App.Context.DSODevice.ConfigurationData.ActiveChannels[i])
                    continue;

                // Each channel looks up its receiver gains through its OToE type. A type missing
                // from OToEGainsDictionary skips the channel without changing any of its values.
                OToEType type = App.Context.DSODevice.ConfigurationData.OToETypes[i];
                int chIndex = i % (App.Context.DSODevice.ConfigurationData.ChannelCount / 2);
                OToEReceiverInfo receiver = null;
                try
                {
                    receiver = App.Context.DSODevice.ConfigurationData.OToEGainsDictionary[type];
                }
                catch (System.Collections.Generic.KeyNotFoundException)
                {
                    // Mandatory continue (dictionary exception)
                    continue;
                }

                // If the receiver has no gains for the requested wavelength, this channel uses the
                // receiver's DefaultWavelength for every lookup below, while the device's
                // SelectedWavelength keeps the requested value.
                OToEWavelength wavelengthOfBoard = wavelength;
                if (!receiver.Gains.ContainsKey(wavelength))
                {
                    wavelengthOfBoard = receiver.DefaultWavelength;
                }

                ampilificationVector = App.Context.DSODevice.ConfigurationManager.GetSIRCGain(i, wavelengthOfBoard);
                dcaVector = App.Context.DSODevice.ConfigurationManager.GetDCA(i, wavelengthOfBoard);
                // The receiver's gain list for the chosen wavelength must hold at least three
                // values, one for each gain control.
                App.Context.DSODevice.ConfigurationData.GainControl1[i].Value = receiver.Gains[wavelengthOfBoard][0];
                App.Context.DSODevice.ConfigurationData.GainControl2[i].Value = receiver.Gains[wavelengthOfBoard][1];
                App.Context.DSODevice.ConfigurationData.GainControl3[i].Value = receiver.Gains[wavelengthOfBoard][2];
                // Reassigns each GainControl collection to itself after its items were changed, so
                // the ConfigurationData setters run again.
                App.Context.DSODevice.ConfigurationData.GainControl1 = App.Context.DSODevice.ConfigurationData.GainControl1;
                App.Context.DSODevice.ConfigurationData.GainControl2 = App.Context.DSODevice.ConfigurationData.GainControl2;
                App.Context.DSODevice.ConfigurationData.GainControl3 = App.Context.DSODevice.ConfigurationData.GainControl3;
                dca[i] = dcaVector;
                // Only optical channels get their three SIRC rows filled. The DCA vector above is
                // stored for every active channel.
                if (App.Context.DSODevice.ConfigurationData.IsOptical[i])
                {
                    sirc[3 * i] = ampilificationVector[0];
                    sirc[3 * i + 1] = ampilificationVector[1];
                    sirc[3 * i + 2] = ampilificationVector[2];
                }

                // The A and B calibration factors for the AOP and AMP groups are set from the
                // configuration manager for the chosen wavelength, before the NaN checks below
                // replace missing ones.
                App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAOPG1(i, App.Context.DSODevice.ConfigurationManager.GetACalibrationFactorAOPG1(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAOPG2(i, App.Context.DSODevice.ConfigurationManager.GetACalibrationFactorAOPG2(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAOPG3(i, App.Context.DSODevice.ConfigurationManager.GetACalibrationFactorAOPG3(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAOPG1(i, App.Context.DSODevice.ConfigurationManager.GetBCalibrationFactorAOPG1(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAOPG2(i, App.Context.DSODevice.ConfigurationManager.GetBCalibrationFactorAOPG2(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAOPG3(i, App.Context.DSODevice.ConfigurationManager.GetBCalibrationFactorAOPG3(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAMPG1(i, App.Context.DSODevice.ConfigurationManager.GetACalibrationFactorAMPG1(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAMPG2(i, App.Context.DSODevice.ConfigurationManager.GetACalibrationFactorAMPG2(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAMPG3(i, App.Context.DSODevice.ConfigurationManager.GetACalibrationFactorAMPG3(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAMPG1(i, App.Context.DSODevice.ConfigurationManager.GetBCalibrationFactorAMPG1(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAMPG2(i, App.Context.DSODevice.ConfigurationManager.GetBCalibrationFactorAMPG2(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAMPG3(i, App.Context.DSODevice.ConfigurationManager.GetBCalibrationFactorAMPG3(i, wavelengthOfBoard));

                // Defaults for missing factors: each A factor becomes 1, AMP B factors become 0.1
                // and AOP B factors become 0.0, so later a * x + b conversions still give numbers.
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAMPG1(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAMPG1(i, 1);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAMPG1(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAMPG1(i, 0.1);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAMPG2(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAMPG2(i, 1);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAMPG2(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAMPG2(i, 0.1);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAMPG3(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAMPG3(i, 1);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAMPG3(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAMPG3(i, 0.1);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG1(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAOPG1(i, 1.0);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG1(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAOPG1(i, 0.0);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG2(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAOPG2(i, 1.0);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG2(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAOPG2(i, 0.0);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG3(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_ACalibrationFactorsAOPG3(i, 1.0);
                }
                if (double.IsNaN(App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG3(i)))
                {
                    App.Context.DSODevice.ConfigurationData.set_BCalibrationFactorsAOPG3(i, 0.0);
                }

                // The three Vrms gains are also reloaded for the chosen wavelength.
                App.Context.DSODevice.ConfigurationData.SetVrmsGain1(i, App.Context.DSODevice.ConfigurationManager.GetVrms1(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.SetVrmsGain2(i, App.Context.DSODevice.ConfigurationManager.GetVrms2(i, wavelengthOfBoard));
                App.Context.DSODevice.ConfigurationData.SetVrmsGain3(i, App.Context.DSODevice.ConfigurationManager.GetVrms3(i, wavelengthOfBoard));
                // Marks every non-root filter in the channel's template tree dirty, so it is
                // processed again with the new gains.
                if (App.Context.DSODevice.ProcessingEngine.FiltersTemplates[i] != null)
                {
                    setFiltersDirty(App.Context.DSODevice.ProcessingEngine.FiltersTemplates[i]);
                }

            }

            // The arrays are assigned as a whole after the loop, so the setters see one complete
            // update instead of a change per channel.
            App.Context.DSODevice.ConfigurationData.SIRCFilterGain = sirc;
            App.Context.DSODevice.ConfigurationData.DCAFilter = dca;

            // Only the first channel's IsOptical flag is checked; when it is false,
            // GetOMATargetToOMALight is called once.
            if (!App.Context.DSODevice.ConfigurationData.IsOptical[0])
            {
                App.Context.DSODevice.ConfigurationManager.GetOMATargetToOMALight();
            }
        }

        /// <summary>
        /// Simulation connect from a display name and a file path. Builds the Device on a worker
        /// thread, connects it on the dispatcher and passes on any connection error. When
        /// Controls.IsInitiallySimulating is set it stops once the filters are hooked up; otherwise
        /// it restores settings from DeviceHistory[0] and picks TargetBER from the signal coding.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public async Task Connect(string DisplayName, string simulationFilePath)
        {
            InitializeCustomEditorsCollection();

            // Only the constructor runs on the thread pool. It is given the application
            // dispatcher.
            DSODevice = await Task.Run(() => { return new Device(simulationFilePath, Application.Current.Dispatcher); });
            DSODevice.OnConnectionStatusChanged += DSODevice_OnConnectionStatusChanged;
            DSODevice.ConfigurationData.PropertyChanged += _controlsProperties.ConfigurationData_PropertyChanged;
            // Forced to true here. Once the device reports that it is connected,
            // DSODevice_OnConnectionStatusChanged sets this flag to
            // Controls.IsInitiallySimulating.
            DSODevice.ConfigurationData.IsSimulating = true;
            DefaultSamplesPerBit = DSODevice.ConfigurationData.samplesPerBit;

            //To get the program date for simulation, we set the "Ip Address" as filename.
            DSODevice.IpAddress = DisplayName;


            Exception internalException = null;
            // Device.Connect runs on the UI thread through Dispatcher.Invoke, while awaiting the
            // outer Task.Run keeps this method asynchronous. Exceptions are caught into a local
            // because they would otherwise be raised inside the worker.
            await Task.Run(() =>
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(() => { DSODevice.Connect(); });
                }
                catch (FileNotLoadedException fnl)
                {
                    internalException = fnl;
                }
                catch (Exception ex)
                {
                    internalException = ex;
                }
            });

            // Throwing after the await makes the error reach the caller, and stops the filter
            // hookup and settings restore for a failed connection.
            if (internalException != null)
            {
                throw internalException;
            }

            _filtersTemplate = DSODevice.ProcessingEngine.FiltersTemplates;
            DSODevice.ProcessingEngine.PropertyChanged += _controlsProperties.ProcessingEngine_PropertyChanged;
            // Returns before the history restore and before TargetBER and the sample count are
            // set.
            if (App.Context.Controls.IsInitiallySimulating)
            {
                return;
            }

            //This function is responsible for the initialization of the controls automatically when the default updated control is set

            DSODevice.ConfigurationData.IsOptical = DSODevice.ConfigurationData.IsOptical;
            // Needs a non-empty DeviceHistory. An empty list throws ArgumentOutOfRangeException
            // here.
            DSODevice.ConfigurationData.LineRate = _deviceHistory[0].LineRate;
            DSODevice.ConfigurationData.InputFrequency = _deviceHistory[0].InputFrequency;
            DSODevice.ConfigurationData.PatternLength = _deviceHistory[0].Pattern;
            DSODevice.ConfigurationData.IsSSPRQ = _deviceHistory[0].IsSSPRQ;
            UserSettings.SignalCoding = _deviceHistory[0].SignalCoding;
            DSODevice.ConfigurationData.phaseShifterSlices = _deviceHistory[0].NumberOfWaveforms;
            DSODevice.ConfigurationData.samplesPerBit = _deviceHistory[0].SamplesPerSymbol;
            DSODevice.ConfigurationData.PhaseShifterSteps = _deviceHistory[0].SamplesPerSymbol;
            DSODevice.ConfigurationData.HardwareAverages = _deviceHistory[0].HardwareAverages;
            DSODevice.ConfigurationData.PTBEnabled = _deviceHistory[0].PTBEnabled;
            DSODevice.ConfigurationData.PTBFrequency = _deviceHistory[0].PTBFrequency;

            // NRZ gets a target BER of 1E-12 and PAM4 gets 1E-5; any other coding keeps the
            // device's current value.
            if (UserSettings.SignalCoding == SignalCodingEnum.NRZ)
            {
                DSODevice.ConfigurationData.TargetBER = 1E-12;
            }
            else if (UserSettings.SignalCoding == SignalCodingEnum.PAM4)
            {
                DSODevice.ConfigurationData.TargetBER = 1E-5;
            }

            // Goes through MainController.GetManager() directly, because this path never sets mc.
            MainController.GetManager().HorizontalSettingsPanelObj.UpdateNumberOfSamples();
        }


        /// <summary>
        /// Connect to real hardware by ip and port. Records the device's current settings in the
        /// history, then applies the entry at the front of the history, recomputes the horizontal
        /// limits and updates the sample count. When isSimulating is true it stops right after the
        /// filter hookup.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public async Task Connect(string ip, int port, bool isSimulating = false)
        {
            try
            {
                InitializeCustomEditorsCollection();

                // As in the other overloads, only the constructor is run off the UI thread.
                DSODevice = await Task.Run(() => { return new Device(ip, port, Application.Current.Dispatcher); });
                DSODevice.OnConnectionStatusChanged += DSODevice_OnConnectionStatusChanged;
                DSODevice.ConfigurationData.PropertyChanged += _controlsProperties.ConfigurationData_PropertyChanged;
                DSODevice.ConfigurationData.IsSimulating = isSimulating;
                DefaultSamplesPerBit = DSODevice.ConfigurationData.samplesPerBit;

                DSODevice.IpAddress = ip;
                DSODevice.Port = port;

                Exception internalException = null;
                await Task.Run(() =>
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() => { DSODevice.Connect(); });
                    }
                    catch (FileNotLoadedException fnl)
                    {
                        internalException = fnl;
                    }
                    catch (Exception ex)
                    {
                        internalException = ex;
                    }
                });

                if (internalException != null)
                {
                    throw internalException;
                }
                // mc has to be set before FillSupportedPatterns and
                // UpdateHorizontalSettingsLimits, because both use it.
                mc = MainController.GetManager();
                // Even patterns are allowed only when the device's DisplayEvenPatterns equals
                // FeatureSupportType.Occult.
                FillSupportedPatterns((DSODevice.DisplayConfig.DisplayEvenPatterns == FeatureSupportType.Occult));
                App.Context.DSODevice.ConfigurationManager.SetUseCDRClock(false);
                _filtersTemplate = DSODevice.ProcessingEngine.FiltersTemplates;
                DSODevice.ProcessingEngine.PropertyChanged += _controlsProperties.ProcessingEngine_PropertyChanged;

                // Simulated connections return here, so they are not added to the history and no
                // settings are restored.
                if (DSODevice.ConfigurationData.IsSimulating)
                {
                    return;
                }

                // Save connection history
                DeviceHistoryEntry deviceHistInfo;
                // SamplesPerSymbol stores PhaseShifterSteps when the phase shifter is in use, and
                // samplesPerBit otherwise.
                deviceHistInfo = new DeviceHistoryEntry()
                {
                    IpAddress = ip,
                    InputFrequency = DSODevice.ConfigurationData.InputFrequency,
                    LineRate = DSODevice.ConfigurationData.LineRate,
                    Pattern = DSODevice.ConfigurationData.PatternLength,
                    IsSSPRQ = DSODevice.ConfigurationData.IsSSPRQ,
                    SignalCoding = DSODevice.ConfigurationData.SignalCoding,
                    NumberOfWaveforms = DSODevice.ConfigurationData.phaseShifterSlices,
                    SamplesPerSymbol = DSODevice.ConfigurationData.UsePhaseShifter ? DSODevice.ConfigurationData.PhaseShifterSteps : DSODevice.ConfigurationData.samplesPerBit,
                    HardwareAverages = DSODevice.ConfigurationData.HardwareAverages,
                    PTBEnabled = DSODevice.ConfigurationData.PTBEnabled,
                    PTBFrequency = DSODevice.ConfigurationData.PTBFrequency,
                };
                // Without overwrite, a known ip keeps its stored entry and moves it to the front,
                // so the lines below apply the saved settings and not the values the device just
                // reported. A new ip puts this entry at the front, and the device's own values are
                // written back unchanged.
                AddDeviceHistory(deviceHistInfo);

                DSODevice.ConfigurationData.LineRate = _deviceHistory[0].LineRate;
                DSODevice.ConfigurationData.InputFrequency = _deviceHistory[0].InputFrequency;
                // An infinite stored input frequency is replaced by LineRate * 1000, and that
                // value is shown in the user-defined frequency text box.
                if (DSODevice.ConfigurationData.InputFrequency == double.PositiveInfinity || DSODevice.ConfigurationData.InputFrequency == double.NegativeInfinity)
                {
                    DSODevice.ConfigurationData.InputFrequency = DSODevice.ConfigurationData.LineRate * 1000;
                    MainController.GetManager().DevicePropertiesPanelObj.ConfigSettings.tbUserDefinedInputFreq.TextBoxContent = DSODevice.ConfigurationData.InputFrequency.ToString();
                }

                DSODevice.ConfigurationData.PatternLength = _deviceHistory[0].Pattern;
                DSODevice.ConfigurationData.IsSSPRQ = _deviceHistory[0].IsSSPRQ;
                UserSettings.SignalCoding = _deviceHistory[0].SignalCoding;
                DSODevice.ConfigurationData.phaseShifterSlices = _deviceHistory[0].NumberOfWaveforms;
                // Both samplesPerBit and PhaseShifterSteps get the stored value, so it holds
                // whichever sampling mode is active.
                DSODevice.ConfigurationData.samplesPerBit = _deviceHistory[0].SamplesPerSymbol;
                DSODevice.ConfigurationData.PhaseShifterSteps = _deviceHistory[0].SamplesPerSymbol;
                DSODevice.ConfigurationData.HardwareAverages = _deviceHistory[0].HardwareAverages;
                DSODevice.ConfigurationData.PTBEnabled = _deviceHistory[0].PTBEnabled;
                DSODevice.ConfigurationData.PTBFrequency = _deviceHistory[0].PTBFrequency;


                if (UserSettings.SignalCoding == SignalCodingEnum.NRZ)
                {
                    DSODevice.ConfigurationData.TargetBER = 1E-12;
                }
                else if (UserSettings.SignalCoding == SignalCodingEnum.PAM4)
                {
                    DSODevice.ConfigurationData.TargetBER = 1E-5;
                }

                // Runs after every restored value is set, so the limits use the restored pattern
                // length and averaging.
                UpdateHorizontalSettingsLimits(DSODevice.ConfigurationData.UsePhaseShifter, DSODevice.ConfigurationData.PatternLength, DSODevice.ConfigurationData.HardwareAverages);

                mc.HorizontalSettingsPanelObj.UpdateNumberOfSamples();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Offline simulation from a simulation file. Unlike the other overloads, it builds the
        /// Device synchronously on the calling thread. It then connects on the dispatcher, passes
        /// on errors and always restores settings from DeviceHistory[0].
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public async Task Connect(string simulationFileName)
        {
            //For offline simulation with .dsosim file

            InitializeCustomEditorsCollection();

            // This constructor takes only the file name; no dispatcher is passed.
            DSODevice = new Device(simulationFileName);
            DSODevice.OnConnectionStatusChanged += DSODevice_OnConnectionStatusChanged;
            DSODevice.ConfigurationData.PropertyChanged += _controlsProperties.ConfigurationData_PropertyChanged;
            DSODevice.ConfigurationData.IsSimulating = true;
            DefaultSamplesPerBit = DSODevice.ConfigurationData.samplesPerBit;

            //To get the program date for simulation, we set the "Ip Address" as filename.
            DSODevice.IpAddress = simulationFileName;

            Exception internalException = null;
            await Task.Run(() =>
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(() => { DSODevice.Connect(); });
                }
                catch (FileNotLoadedException fnl)
                {
                    internalException = fnl;
                }
                catch (Exception ex)
                {
                    internalException = ex;
                }
            });

            if (internalException != null)
            {
                throw internalException;
            }

            _filtersTemplate = DSODevice.ProcessingEngine.FiltersTemplates;
            DSODevice.ProcessingEngine.PropertyChanged += _controlsProperties.ProcessingEngine_PropertyChanged;

            //This function is responsible for the initialization of the controls automatically when the default updated control is set

            DSODevice.ConfigurationData.IsOptical = DSODevice.ConfigurationData.IsOptical;
            // Needs a non-empty DeviceHistory, as in the first simulation overload.
            DSODevice.ConfigurationData.LineRate = _deviceHistory[0].LineRate;
            DSODevice.ConfigurationData.InputFrequency = _deviceHistory[0].InputFrequency;
            DSODevice.ConfigurationData.PatternLength = _deviceHistory[0].Pattern;
            UserSettings.SignalCoding = _deviceHistory[0].SignalCoding;
            DSODevice.ConfigurationData.phaseShifterSlices = _deviceHistory[0].NumberOfWaveforms;
            DSODevice.ConfigurationData.samplesPerBit = _deviceHistory[0].SamplesPerSymbol;
            DSODevice.ConfigurationData.PhaseShifterSteps = _deviceHistory[0].SamplesPerSymbol;
            DSODevice.ConfigurationData.HardwareAverages = _deviceHistory[0].HardwareAverages;
            DSODevice.ConfigurationData.PTBEnabled = _deviceHistory[0].PTBEnabled;
            DSODevice.ConfigurationData.PTBFrequency = _deviceHistory[0].PTBFrequency;

            MainController.GetManager().HorizontalSettingsPanelObj.UpdateNumberOfSamples();
        }

        /// <summary>
        /// Handles the device's connection event. On connect it restores the simulation flag,
        /// resets per-channel CDR lock and SNR lists and reads the enabled channels and CDR state.
        /// On disconnect it clears the status values shown in the UI. Either way it then raises
        /// OnConnectionStatusChanged.
        /// </summary>
        private void DSODevice_OnConnectionStatusChanged(bool connected)
        {
            if (connected)
            {
                // Overrides the IsSimulating = true that the simulation Connect overloads set
                // before connecting.
                DSODevice.ConfigurationData.IsSimulating = Controls.IsInitiallySimulating;
                // One entry per channel: not locked and SNR 0.0. New collections are assigned, so
                // their length follows the current ChannelCount.
                var cdr_lockvalues = new List<bool>();
                var cdr_snrvalues = new List<double>();
                for (int i = 0; i < DSODevice.ConfigurationData.ChannelCount; i++)
                {
                    cdr_lockvalues.Add(false);
                    cdr_snrvalues.Add(0.0);
                }
                Controls.CDRLock = new ObservableCollection<bool>(cdr_lockvalues);
                Controls.CDRSNRValues = new ObservableCollection<double>(cdr_snrvalues);
                // Writes the field directly, so OnEnabledChannelChanged is not raised for the
                // value the device reports.
                _enabledChannels = DSODevice.ConfigurationData.EnabledChannels;
                Controls.IsCDREnabled = App.Context.DSODevice.ConfigurationData.IsCDREnabled;
            }
            else
            {
                // Resets the capture status to Ready and the counters, temperature and AOP
                // readouts to 0.
                App.Context.Controls.IsSimulatingFromFile = false;
                App.Context.Controls.StatusBarCaptureStatus = CaptureStatus.Ready;
                App.Context.Controls.NumberOfAquisitionsCaptured = 0;
                App.Context.Controls.NumberOfWaveforms = 0;
                App.Context.Controls.Temperature = 0;
                App.Context.Controls.AOP = 0;
            }
            // Raised last, so handlers see the state already updated in both branches.
            OnConnectionStatusChanged?.Invoke(connected);
        }

        /// <summary>
        /// False while no device has been created; after that it reports the device's own
        /// IsConnected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (DSODevice == null)
                    return false;
                return DSODevice.IsConnected;
            }
        }

        public int EnabledChannels
        {
            get
            {
                return _enabledChannels;
            }
            // Pushes the count to the device as a ushort and raises OnEnabledChannelChanged only
            // when the value really changes. Setting the same value twice does nothing the second
            // time. DSODevice must exist before a changed value is set.
            set
            {
                int old = _enabledChannels;
                _enabledChannels = value;
                if (old != _enabledChannels)
                {
                    DSODevice.ConfigurationData.EnabledChannels = (ushort)value;
                    OnEnabledChannelChanged?.Invoke(this, new EnabledChannelChangedEventArgs(old, value));
                }
            }
        }
        /// <summary>
        /// Writes fixed measurement settings: NRZ thresholds at 0.8 and 0.2, 20 percent of a UI for
        /// levels and RtBerPercent at 80. Then it reports the device as ready.
        /// </summary>
        public void ConfigureDevice()
        {
            DSODevice.ConfigurationData.MeasConfiguration.NRZThresholdHigh = 0.8;
            DSODevice.ConfigurationData.MeasConfiguration.NRZThresholdLow = 0.2;
            DSODevice.ConfigurationData.MeasConfiguration.PercentUIForLevels = 20;
            DSODevice.ConfigurationData.MeasConfiguration.RtBerPercent = 80;

            // Data is marked arranged exactly when the device is simulating.
            DSODevice.ConfigurationData.IsDataArranged = DSODevice.ConfigurationData.IsSimulating;
            OnDeviceStatusChanged?.Invoke(true);
        }
        /// <summary>
        /// For each optical channel, computes DCOffset from the measured AOP using the G2
        /// calibration factors when that channel's AOPLevel is true, or the G1 factors otherwise.
        /// It may switch Controls.AOPLevel after repeated low readings, then selects high
        /// resolution and clears the channel's AOPLevel. Electrical channels get low resolution and
        /// AOPLevel true. Each channel blocks the calling thread for 500 ms.
        /// </summary>
        public void SetCorrectAOPLevel()
        {
            for (int i = 0; i < App.Context.DSODevice.ConfigurationData.ChannelCount; i++)
            {
                if (App.Context.DSODevice.ConfigurationData.IsOptical[i])
                {
                    int resolution = App.Context.DSODevice.ConfigurationManager.GetResolutionSel(i);
                    double AOP = App.Context.DSODevice.ConfigurationManager.GetAOP(i);
                    // DCOffset = A * AOP + B, using the factors that UpdateWavelength loaded or
                    // defaulted.
                    if (App.Context.DSODevice.ConfigurationData.AOPLevel[i].Value)
                    {
                        App.Context.DSODevice.ConfigurationData.DCOffset[i] = App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG2(i) * AOP + App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG2(i);
                    }
                    else
                    {
                        App.Context.DSODevice.ConfigurationData.DCOffset[i] = App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG1(i) * AOP + App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG1(i);
                    }
                    // Blocks the calling thread for half a second per channel before the offset is
                    // read back.
                    System.Threading.Thread.Sleep(500);
                    // Example: a DCOffset of 500 gives 10 * log10(0.5), about -3.01. A DCOffset of
                    // zero or less gives negative infinity or NaN.
                    double power = (10d * Math.Log10(App.Context.DSODevice.ConfigurationData.DCOffset[i] / 1000));
                    // The bound is 3% of |MaxThreshold| below MaxThreshold, whatever its sign.
                    // Example: MaxThreshold -10 gives -10 - (-1 * 0.03 * -10) = -10.3, and 10
                    // gives 9.7. A forced channel whose forced value is true skips the loop.
                    while (power <= App.Context.DSODevice.ConfigurationData.MaxThreshold - Math.Sign(App.Context.DSODevice.ConfigurationData.MaxThreshold) * 0.03 * App.Context.DSODevice.ConfigurationData.MaxThreshold &&
                        (!App.Context.DSODevice.ConfigurationData.ForcedAOPLevel[i].IsForced || !App.Context.DSODevice.ConfigurationData.ForcedAOPLevel[i].Value))
                    {
                        // A forced channel whose forced value is false still enters the loop, but
                        // leaves it here on the first pass.
                        if (App.Context.DSODevice.ConfigurationData.ForcedAOPLevel[i].IsForced) break;  // if AOP Level is forced, do nothing

                        if (power > App.Context.DSODevice.ConfigurationData.MaxThreshold)
                        {
                            // Reset the counter and proceed straight to G2
                            App.Context.DSODevice.ConfigurationData.Gain_thresholdCounter = 0;
                            break;
                        }
                        // power was below the MaxThreshold, increment the counter
                        App.Context.DSODevice.ConfigurationData.Gain_thresholdCounter++;
                        // Gain_thresholdCounter is one counter shared by all channels. Power is
                        // not recomputed inside the loop, so each call adds at most one count and
                        // breaks below 10. At 10 the counter resets, Controls.AOPLevel becomes
                        // true, and the next pass counts 1 and breaks.
                        if (App.Context.DSODevice.ConfigurationData.Gain_thresholdCounter < 10) break;
                        // if the G1 state got a consecutive count of 10, move to G2
                        App.Context.DSODevice.ConfigurationData.Gain_thresholdCounter = 0;
                        App.Context.Controls.AOPLevel = true;
                    }
                    // Runs for every optical channel whatever the loop did: high resolution is
                    // selected and the channel's AOPLevel is cleared.
                    App.Context.DSODevice.ConfigurationManager.SetResolutionSel(i, true);
                    App.Context.DSODevice.ConfigurationData.AOPLevel[i].Value = false;
                }
                else
                {
                    // Electrical channels get the other resolution setting, then wait 500 ms
                    // before AOPLevel is set to true.
                    App.Context.DSODevice.ConfigurationManager.SetResolutionSel(i, false);
                    System.Threading.Thread.Sleep(500);
                    App.Context.DSODevice.ConfigurationData.AOPLevel[i].Value = true;
                }
            }
        }
        /// <summary>
        /// Rebuilds the property-grid editor set. Some editors are matched by property type
        /// (CtleType and Int32) and the rest by property name. It is called at the start of every
        /// Connect, so the CTLE editor uses UserSettings.SignalCoding as it stands at that moment,
        /// before any history restore.
        /// </summary>
        public void InitializeCustomEditorsCollection()
        {
            if (CustomEditorCollection == null)
            {
                CustomEditorCollection = new CustomEditorCollection();
            }
            // Clearing first keeps repeated connects from piling up editors in the collection.
            CustomEditorCollection.Clear();
            CustomEditor editor1 = new CustomEditor();
            editor1.EditorType = typeof(CtleTypeEditor);
            // The signal coding is given both to this editor instance and in
            // ConstructorParameters, so an editor created from EditorType gets the same value.
            editor1.Editor = new CtleTypeEditor(UserSettings.SignalCoding);
            editor1.PropertyType = typeof(CtleType);
            editor1.HasPropertyType = true;
            editor1.ConstructorParameters = new List<object>();
            editor1.ConstructorParameters.Add(UserSettings.SignalCoding);


            CustomEditor editor2 = new CustomEditor();
            editor2.EditorType = typeof(IntegerEditor);
            editor2.HasPropertyType = true;
            editor2.PropertyType = typeof(Int32);

            CustomEditor editor3 = new CustomEditor();
            editor3.Editor = new SignedDoubleEditor();
            editor3.EditorType = typeof(SignedDoubleEditor);
            editor3.Properties.Add("CtleGain");

            CustomEditor editor4 = new CustomEditor();
            editor4.Editor = new SignedIntegerEditor();
            editor4.EditorType = typeof(SignedIntegerEditor);
            editor4.Properties.Add("CtleGain2");

            CustomEditor editor5_dca = new CustomEditor();
            editor5_dca.Editor = new DialogEditor("");
            editor5_dca.Properties.Add("PathDca");

            CustomEditor editor5_dso = new CustomEditor();
            editor5_dso.Editor = new DialogEditor("");
            editor5_dso.Properties.Add("PathDsoHigh");

            CustomEditor editor5_sparam = new CustomEditor();
            // Only the S-parameter path editor gets a file filter; the DCA and DSO path editors
            // are built with an empty filter string.
            editor5_sparam.Editor = new DialogEditor("S-Parameter Data (*.s2p;*.s21;*.s4p)|*.s2p;*.s21;*.s4p");
            editor5_sparam.Properties.Add("SParamFilePath");

            CustomEditor editor4_2 = new CustomEditor();
            editor4_2.Editor = new ColorPickerPaletteEditor();
            editor4_2.EditorType = typeof(ColorPickerPaletteEditor);
            editor4_2.Properties.Add("Color");

            // Adds to the static hidden-property list on every call; ObservableCollection keeps
            // repeated entries, so "Dispatcher" appears once more per call.
            hidePropertyItems.Add("Dispatcher");

            CustomEditor editor6 = new CustomEditor();
            editor6.Editor = new TapsTextboxEditor();
            editor6.EditorType = typeof(TapsTextboxEditor);
            editor6.Properties.Add("Taps");

            CustomEditor editor7 = new CustomEditor();
            editor7.Editor = new NumberOfTapsTextboxEditor();
            editor7.EditorType = typeof(NumberOfTapsTextboxEditor);
            editor7.Properties.Add("NumberOfTaps");

            // MainTap and NormalizeFactor use the same editor type as NumberOfTaps, each with its
            // own instance.
            CustomEditor editor8 = new CustomEditor();
            editor8.Editor = new NumberOfTapsTextboxEditor();
            editor8.EditorType = typeof(NumberOfTapsTextboxEditor);
            editor8.Properties.Add("MainTap");

            CustomEditor editor9 = new CustomEditor();
            editor9.Editor = new NumberOfTapsTextboxEditor();
            editor9.EditorType = typeof(NumberOfTapsTextboxEditor);
            editor9.Properties.Add("NormalizeFactor");

            CustomEditor editor10 = new CustomEditor();
            editor10.Editor = new MLCheckboxEditor();
            editor10.EditorType = typeof(MLCheckboxEditor);
            editor10.Properties.Add("ManualTaps");

            CustomEditor editor11 = new CustomEditor();
            editor11.Editor = new DoubleEditor();
            editor11.EditorType = typeof(DoubleEditor);
            editor11.Properties.Add("PreserveNoiseTrackingBandwidth");

            // All thirteen editors built above are added; the property-name editors are added
            // first, in this order.
            CustomEditorCollection.Add(editor5_dso); CustomEditorCollection.Add(editor5_sparam); CustomEditorCollection.Add(editor5_dca); CustomEditorCollection.Add(editor6); CustomEditorCollection.Add(editor7); CustomEditorCollection.Add(editor8); CustomEditorCollection.Add(editor9); CustomEditorCollection.Add(editor10); CustomEditorCollection.Add(editor4_2);

            CustomEditorCollection.Add(editor4);
            CustomEditorCollection.Add(editor3);
            CustomEditorCollection.Add(editor2);

            CustomEditorCollection.Add(editor1);

            CustomEditorCollection.Add(editor11);
        }

        /// <summary>
        /// Returns the image path for a signal coding, in the Dark folder when Theme is 0 and the
        /// Light folder otherwise. Any coding other than NRZ or PAM4 gets an empty string.
        /// </summary>
        public string GetSignalCodingIcon(SignalCodingEnum mode)
        {
            String myIcon = "";
            string colorScheme = App.Context.UserSettings.Theme == 0 ? "Dark" : "Light";
            if (mode == SignalCodingEnum.NRZ)
            {
                myIcon = $"/Images/{colorScheme}/NRZIconW.png";
            }
            else if (mode == SignalCodingEnum.PAM4)
            {
                myIcon = $"/Images/{colorScheme}/PAM4IconW.png";
            }

            return myIcon;
        }
        #endregion

        /// <summary>
        /// Static and shared by all instances, and reached through HidePropertyItems.
        /// InitializeCustomEditorsCollection adds to it on every call.
        /// </summary>
        public static ObservableCollection<String> hidePropertyItems = new ObservableCollection<String>();
    }
}
