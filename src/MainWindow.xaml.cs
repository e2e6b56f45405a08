/*
 * Code-behind for the main window of the "DSO Gen3" application. The constructor registers the
 * window with the MainController singleton, makes the window its own data context, subscribes to
 * connection changes and builds the title from the assembly version. The Loaded handler wires
 * events between the controller's panels and this window, places those panels into the docking
 * hosts and opens the startup connection popup. A BackgroundWorker loop polls the connected device
 * about once a second for sessions, temperatures, AOP with gain selection, and CDR lock and SNR,
 * writing everything into App.Context.Controls, and disconnects when polling keeps failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Timers;
using Fenlato.DSO.DotNet.SystemFramework;
using System.Threading;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.Windows.PropertyGrid;
using System.ComponentModel;
using DSOGen3.Sections;
using ML;
using Syncfusion.SfSkinManager;
using System.Media;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Win32;
using System.Windows.Markup;
using Syncfusion.Windows.Shared;
using Fenlato.UIUtilities.Chart;
using DSOGen3.UserControls;
using System.Runtime.CompilerServices;
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace DSOGen3
{
    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged
    {

        /// <summary>
        /// Set in the constructor from App.Context.UserSettings; the Loaded handler subscribes
        /// through App.Context.UserSettings directly rather than through this field.
        /// </summary>
        private UserSettings userSettingsData;
        /// <summary>
        /// Obtained from MainController.GetManager() in the constructor; every panel, the property
        /// grid and the docking manager are reached through this object.
        /// </summary>
        private MainController MainController;//use properties from this class instead of creating new ones
        /// <summary>
        /// Taken from the docking manager's DocContainer in the Loaded handler, which also hooks
        /// its TabClosed event and sets its background image.
        /// </summary>
        private DocumentContainer DC;


        /// <summary>
        /// Its DoWork handler is BackgroundWorker_DoWork, the device polling loop, which runs off
        /// the UI thread.
        /// </summary>
        private BackgroundWorker TimeReaderWorker;
        /// <summary>
        /// Loop condition of the polling loop; it is cleared when the device is found disconnected
        /// or after 10 consecutive failed passes, and nothing shown sets it back to true.
        /// </summary>
        private bool TimeReaderActive = true;

        /// <summary>
        /// Picks how many version components go into the title: 4 when true, 3 when false.
        /// </summary>
        private  bool _displayBuildNumer=false;


        public double GaussianFilterValue = 0;
        /// <summary>
        /// Static, so a single counter is shared by every MainWindow instance.
        /// </summary>
        private static int NextGraphIndex = 0;

        #region PopUp declarations
        /// <summary>
        /// The constructor replaces floatingPopup and the Loaded handler replaces tempPopup with
        /// freshly configured instances, so the objects created by these initializers are
        /// discarded.
        /// </summary>
        public MLPopup floatingPopup = new MLPopup();
        public MLPopup tempPopup = new MLPopup();//Temperature
        /// <summary>
        /// Becomes the content of tempPopup in the Loaded handler.
        /// </summary>
        private TemperatureMonitor UCTemperatureMonitor = new TemperatureMonitor();//Temperture
        private MLPopup startupConnection = new MLPopup();
        private MLPopup markerPopup = new MLPopup();
        public UCChannelSelectionPopup ChannelSelectionControl = new UCChannelSelectionPopup();//Channel Selection
        private Sections.EyeModeSelectionPopup EyeModeSelectionControl = new Sections.EyeModeSelectionPopup();//Channel Modes
        private Sections.LineRateSelectionPopup LineRateSelectionControl = new Sections.LineRateSelectionPopup();
        private Sections.UCDSOClockSelectionPopup UCDSOClockSelectionControl = new Sections.UCDSOClockSelectionPopup(); // DSO clock selection popup
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Raised through OnPropertyChanged, and also raised directly by the polling loop with
        /// App.Context.Controls as the sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            // The null-conditional call makes raising the event a no-op when nothing is
            // subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
        #endregion
        Markers markersControl;
        Task continuousCaptureTask;
        private bool _cancel = true;
        /// <summary>
        /// Starts with one entry, EYE_POSITIONS.
        /// </summary>
        private List<MeasurementItemUI> MarkersRemovedOnPhaseShifterDone = new List<MeasurementItemUI> { MeasurementItemUI.EYE_POSITIONS };
        private Random r = new Random();
        /// <summary>
        /// Two-level map: for each graph, a string key selects a point.
        /// </summary>
        private Dictionary<Sections.Graph, Dictionary<String, System.Windows.Point>> _zoomBoundries =
            new Dictionary<Sections.Graph, Dictionary<String, System.Windows.Point>>();

        /// <summary>
        /// Created once with the window; it is not recreated here.
        /// </summary>
        private CancellationTokenSource CancellationToken = new CancellationTokenSource();

        public MainWindow()
        {

            // Must run first, because the named XAML elements used by later handlers, such as
            // grdWaveforms and the status bar grids, exist only after it.
            InitializeComponent();

            // Only the DoWork handler is attached here; the loop starts when RunWorkerAsync is
            // called on this worker.
            TimeReaderWorker = new BackgroundWorker();
            TimeReaderWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);

            this.SetValue(FontSizeProperty, 12.0); 
            
            // Registering this window with the singleton lets other code reach the window through
            // MainController.MainWindowObj.
            MainController = MainController.GetManager();
            MainController.MainWindowObj = this;

            /* Data binding */
            DataContext = this;

            // Applied to whatever docking manager the controller holds at construction time; the
            // Loaded handler later assigns dckManager to MainController.DockingManagerObj.
            SfSkinManager.SetTheme(MainController.DockingManagerObj, new Theme("Office2019Black"));

            // Connection changes go to Context_OnConnectionStatusChanged, which sets the first
            // optical channel that the polling loop reads.
            App.Context.OnConnectionStatusChanged += Context_OnConnectionStatusChanged;
            userSettingsData = App.Context.UserSettings;

            /* Initial UI state */
            floatingPopup = new MLPopup();
            floatingPopup.Name = "InnerPopup";
            floatingPopup.PopupAlignment = PopupAlignment.Center;
            floatingPopup.IsPinnable = false;
            floatingPopup.IsMovable = true;
            floatingPopup.ConsiderOffset = false;
            string versionStr = Assembly.GetExecutingAssembly().GetName().Version.ToString(_displayBuildNumer?4:3);
            this.Title = "DSO Gen3 v" + versionStr;
          
            // Publishes the same version string that the title shows.
            App.Context.ApplicationVersion = versionStr;
            
        }

        /// <summary>
        /// Runs on the worker thread. Each pass reads the session count, then temperatures, AOP and
        /// CDR status, each only when its feature flag allows it. Values go into
        /// App.Context.Controls, and UI work is marshalled through the Dispatcher. Exceptions are
        /// caught per pass, so a single failure does not end the loop.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Counts consecutive failed passes; any pass that completes resets it to 0.
            int counter = 0;

            while (TimeReaderActive)
            {
                try
                {
                    App.Context.Controls.NumberOfSessions = App.Context.DSODevice.ConfigurationManager.GetNumberOfSessions();

                    // Temperatures are read only when the device's display config asks for them
                    // with ProbeRequest.
                    if (App.Context.DSODevice.DisplayConfig.ProbeForTemperature == FeatureSupportType.ProbeRequest)
                    {
                        byte[] temperatureBytes = App.Context.DSODevice.ConfigurationManager.GetAllTemperature();
                        // The first byte also feeds the single Temperature value shown in the
                        // status bar.
                        App.Context.Controls.Temperature = temperatureBytes[0];
                        
                        ObservableCollection<TemperatureEntry> tempsCollection = new ObservableCollection<TemperatureEntry>();

                        // Pairs each sensor name with the byte at the same index. If the byte
                        // array is shorter than the name list, the indexer throws and the pass
                        // counts as a failure in the catch below.
                        for (int i = 0; i < App.Context.DSODevice.ConfigurationData.TemperatureSensorsNames.Length; i++)
                        {

                            TemperatureEntry entry = new TemperatureEntry
                            {
                                Value = temperatureBytes[i] ,
                                Name = App.Context.DSODevice.ConfigurationData.TemperatureSensorsNames[i]
                            };
                            tempsCollection.Add(entry);

                        }

                        // The CDR temperature is appended after the sensor entries under the name
                        // "CDR".
                        if (App.Context.Controls.IsCDREnabled)
                        {
                            App.Context.Controls.CDRTemperature = App.Context.DSODevice.ConfigurationManager.GetCdrTemperature();
                            TemperatureEntry entry = new TemperatureEntry
                            {
                                Name = "CDR",
                                Value = App.Context.Controls.CDRTemperature
                            };
                            tempsCollection.Add(entry);
                        }
                        // A new collection is assigned on every pass, so bindings see a replaced
                        // list rather than changes to an existing one.
                        App.Context.Controls.Temps = tempsCollection;
                        
                    }

                    if (App.Context.DSODevice.DisplayConfig.ProbeForAOP == FeatureSupportType.ProbeRequest)
                    {

                        // Set by Context_OnConnectionStatusChanged to the first channel that is
                        // both optical and active.
                        int channel = App.Context.Controls.FirstOpticalChannelIndex;

                        // The device is not read while a capture runs. During continuous-capture
                        // processing the channel's DCOffset is shown instead, and during a plain
                        // capture the AOP value is left unchanged.
                        if (!App.Context.Controls.IsCapturing && !App.Context.Controls.IsContinuousCaptureProcessing)
                        {
                            System.Double displayedAOP = 0;
                            System.Double aopValueInMicroAmper = App.Context.DSODevice.ConfigurationManager.GetAOP(channel);
                            
                            // Chooses calibration factors: in manual mode the channel's AOPLevel
                            // decides, otherwise Controls.AOPLevel does. True selects the G2
                            // factors and false the G1 factors, each applied as A * reading + B.
                            if ((App.Context.DSODevice.ConfigurationData.AOPManual) ? App.Context.DSODevice.ConfigurationData.AOPLevel[channel].Value : App.Context.Controls.AOPLevel)
                                    displayedAOP = App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG2(channel) * aopValueInMicroAmper +
                                                   App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG2(channel);
                            else
                                    displayedAOP = App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG1(channel) * aopValueInMicroAmper +
                                                   App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG1(channel);


                            // Converts the calibrated value to a log scale: 10 * log10(value /
                            // 1000). For example, 500 gives about -3.01 and 1000 gives 0. A value
                            // of zero or below gives -Infinity or NaN, and every comparison with
                            // NaN below is false.
                            Double aopps = 10 * Math.Log10((displayedAOP / 1000));

                            bool useFirstGain = false;
                            // Entry rule. Without forcing, manual mode enters when the channel's
                            // AOPLevel is false, and auto mode enters when aopps is above
                            // MaxThreshold lowered by 3% of its magnitude; for example,
                            // MaxThreshold -2 gives -2 - 0.06 = -2.06. When the channel is forced,
                            // the loop enters only if the forced value is false.
                            while (((App.Context.DSODevice.ConfigurationData.AOPManual) ? (!App.Context.DSODevice.ConfigurationData.AOPLevel[channel].Value) : (aopps > (App.Context.DSODevice.ConfigurationData.MaxThreshold - Math.Sign(App.Context.DSODevice.ConfigurationData.MaxThreshold) * 0.03 * App.Context.DSODevice.ConfigurationData.MaxThreshold)) && !App.Context.DSODevice.ConfigurationData.ForcedAOPLevel[channel].IsForced) ||
                                 (App.Context.DSODevice.ConfigurationData.ForcedAOPLevel[channel].IsForced && !App.Context.DSODevice.ConfigurationData.ForcedAOPLevel[channel].Value))
                            {
                                // Every path through the body first selects the first gain; each
                                // exit below except the last keeps that choice.
                                useFirstGain = true;

                                // A forced channel exits at once without touching the counter.
                                if (App.Context.DSODevice.ConfigurationData.ForcedAOPLevel[channel].IsForced)
                                    break;

                                // Above the full MaxThreshold the switch is immediate, and the
                                // counter is cleared.
                                if (aopps > App.Context.DSODevice.ConfigurationData.MaxThreshold)
                                {
                                    App.Context.DSODevice.ConfigurationData.Gain_thresholdCounter = 0;
                                    break;
                                }

                                // Between the lowered threshold and MaxThreshold, passes are
                                // counted. The counter lives in ConfigurationData, so it carries
                                // over between one-second passes.
                                App.Context.DSODevice.ConfigurationData.Gain_thresholdCounter++;

                                // Fewer than 10 counted passes keep the first gain for this pass.
                                // On the tenth, the counter resets, Controls.AOPLevel becomes true
                                // and the loop condition is checked again.
                                if (App.Context.DSODevice.ConfigurationData.Gain_thresholdCounter < 10)
                                    break;

                                App.Context.DSODevice.ConfigurationData.Gain_thresholdCounter = 0;
                                App.Context.Controls.AOPLevel = true;
                                useFirstGain = false;
                            }

                            // The chosen gain is written to the device with SetResolutionSel,
                            // mirrored into Controls.AOPLevel and the channel's AOPLevel, and the
                            // displayed value is recomputed with the matching G1 or G2 factors.
                            if (useFirstGain)
                            {
                                App.Context.DSODevice.ConfigurationManager.SetResolutionSel(channel, true);
                                App.Context.Controls.AOPLevel = false;
                                App.Context.DSODevice.ConfigurationData.AOPLevel[channel].Value = false;

                                displayedAOP = App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG1(channel) * aopValueInMicroAmper + App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG1(channel);
                            }
                            else
                            {
                                App.Context.DSODevice.ConfigurationManager.SetResolutionSel(channel, false);
                                App.Context.Controls.AOPLevel = true;
                                App.Context.DSODevice.ConfigurationData.AOPLevel[channel].Value = true;

                                displayedAOP = App.Context.DSODevice.ConfigurationData.get_ACalibrationFactorsAOPG2(channel) * aopValueInMicroAmper + App.Context.DSODevice.ConfigurationData.get_BCalibrationFactorsAOPG2(channel);
                            }

                            // When UpdateStatusbarAOPValue is false, this pass skips publishing
                            // and re-arms the flag, so the status bar updates again from the next
                            // pass. Published values are rounded to 4 decimals.
                            if (App.Context.Controls.UpdateStatusbarAOPValue)
                                App.Context.Controls.AOP = Math.Round(displayedAOP, 4);
                            else
                                App.Context.Controls.UpdateStatusbarAOPValue = true;

                        }
                        else if(App.Context.Controls.IsContinuousCaptureProcessing)
                        {
                            // During continuous-capture processing the status bar shows the
                            // channel's DCOffset, rounded to 4 decimals, instead of a fresh
                            // reading.
                            App.Context.Controls.AOP = Math.Round(App.Context.DSODevice.ConfigurationData.DCOffset[channel], 4);
                        }
                        

                    }

                    if (App.Context.Controls.IsCDREnabled)
                    {
                        // One byte holds the lock state as a bit mask, bit i for channel i. For
                        // example, 0b0101 marks channels 0 and 2 as locked.
                        byte res = App.Context.DSODevice.ConfigurationManager.GetCdrRxLock();

                        for (int i = 0; i < App.Context.DSODevice.ConfigurationData.ChannelCount; i++)
                        {
                            App.Context.Controls.CDRLock[i] = (res & (byte)Math.Pow(2, i)) != 0;
                            // The raw SNR is divided by 10, so a reading of 153 is shown as 15.3.
                            App.Context.Controls.CDRSNRValues[i] = App.Context.DSODevice.ConfigurationManager.GetCdrSNR(i) / 10d;
                        }

                        // Raised on this window's event with Controls as the sender, carrying
                        // names of Controls properties, so that subscribers refresh the CDR status
                        // display.
                        PropertyChanged?.Invoke(App.Context.Controls, new PropertyChangedEventArgs("CDRDisplayedStatus"));
                        PropertyChanged?.Invoke(App.Context.Controls, new PropertyChangedEventArgs("CDRDisplayedSNRValue"));
                    }

                    // Only a completed pass reaches this point: it clears the failure count and
                    // waits one second, which sets the polling period. Failed passes skip the wait
                    // and retry at once.
                    counter = 0;
                    System.Threading.Thread.Sleep(1000);

                }
                catch (System.Exception) // fail over
                {
                    // When the device reports it is disconnected, the loop stops and the UI thread
                    // shows the error and disconnects. Dispatcher.Invoke blocks this thread until
                    // that work is done.
                    if (!App.Context.DSODevice.IsConnected)
                    {
                        TimeReaderActive = false;
                        base.Dispatcher.Invoke(new Action(() => {
                            ML.MLMsgBox.Show("Connection Failure", "Connection is down!", MessageBoxType.Error);
                            this.Disconnect();
                        }));
                    }
                    // A failure while still connected is only counted; 10 in a row stop the loop.
                    counter++;
                    if (counter == 10)
                    {
                        TimeReaderActive = false;
                    }

                }

            }
            // Only the failure-limit exit reaches this branch, which disconnects and then reports
            // the reason on the UI thread.
            if (counter == 10)
            {

                base.Dispatcher.Invoke(new Action(() => {
                    this.Disconnect();
                    ML.MLMsgBox.Show("Too many failures while probing device. Disconnected");

                }));


            }
        }

        /// <summary>
        /// On connect, picks the first optical active channel for AOP, rebuilds the status bar and
        /// waveform visibility bindings, copies the signal coding into the user settings and
        /// rebinds the measurements grid. On disconnect, only the status bar message is cleared.
        /// </summary>
        private void Context_OnConnectionStatusChanged(bool connected)
        {
            if (connected)
            {
                /* Channel selection popup */
                #region Initial channel selection
                if (App.Context.DSODevice.ConfigurationData.HasOptical)
                {
                    // Scans channels in ascending order and stops at the first one that is both
                    // optical and active. If none matches, FirstOpticalChannelIndex keeps its
                    // previous value.
                    int channel = 0;
                    while (channel < App.Context.DSODevice.ConfigurationData.ChannelCount)
                    {
                        if (App.Context.DSODevice.ConfigurationData.IsOptical[channel] && App.Context.DSODevice.ConfigurationData.ActiveChannels[channel])
                        {
                            App.Context.Controls.FirstOpticalChannelIndex = channel;
                            // The label uses the 1-based position in ChannelsInfo of the entry
                            // whose ActualIndex is this channel. For example, actual channel 2
                            // stored at list position 1 gives "AOP (CH2)". If no entry matches,
                            // FindIndex returns -1 and the label reads "CH0".
                            int index = App.Context.DSODevice.DisplayConfig.ChannelsInfo.ToList().FindIndex(ch => ch.ActualIndex == channel);
                            App.Context.Controls.AopStatusBarLabelContent = "AOP (CH" + (index + 1) + ")";
                            break;
                        }
                        channel++;
                    }
                }


                #endregion

                // Runs on every connect, so the status bar bindings are recreated against the
                // current device objects.
                InitStatusBarElements();

                // The waveform grid is shown or hidden according to UsePhaseShifter, through the
                // visibility converter.
                grdWaveforms.SetBinding(VisibilityProperty, new Binding()
                {
                    Converter = new Converters.VisibilityConverter(),
                    Source = App.Context.DSODevice.ConfigurationData,
                    Path = new PropertyPath("UsePhaseShifter")
                });

                // Copied before ReBindGrid, so the rebuilt measurements grid can see the device's
                // signal coding.
                App.Context.UserSettings.SignalCoding = App.Context.DSODevice.ConfigurationData.SignalCoding;
                MainController.GetManager().LeftPanelMeasurementsObj.ReBindGrid();

            }
            else
            {
                //statusbar message update

                App.Context.Controls.StatusBarMessageContent = "";
            }
        }

        /// <summary>
        /// Each status bar element gets a three-input MultiBinding: IsConnected, a second input,
        /// and the element's own flag. StatusBarElementsVisibilityConverter turns the three values
        /// into a Visibility.
        /// </summary>
        private void InitStatusBarElements()
        {
            //visibility for grdAOP, grdTemperature, grdNumberOfSessions
            Converters.StatusBarElementsVisibilityConverter converter = new Converters.StatusBarElementsVisibilityConverter();

            Binding binding1 = new Binding() { Source = App.Context.DSODevice, Path = new PropertyPath("IsConnected") };
            // A constant true fills the second input for temperature, sessions and CDR, so they
            // share the three-input shape of the AOP binding, which uses HasOptical there.
            Binding binding2 = new Binding() { Source = true };

            Binding binding3 = new Binding() { Source = App.Context.DSODevice.ConfigurationData, Path = new PropertyPath("HasOptical") };
            Binding binding4 = new Binding() { Source = App.Context.DSODevice.DisplayConfig, Path = new PropertyPath("ProbeForAOP") };
           
            Binding binding5 = new Binding() { Source = App.Context.DSODevice.DisplayConfig, Path = new PropertyPath("ProbeForTemperature") };
            Binding binding6 = new Binding() { Source = App.Context.DSODevice.DisplayConfig, Path = new PropertyPath("ProbeForNumberOfSessions") };
            Binding binding7 = new Binding() { Source = App.Context.Controls, Path = new PropertyPath("IsCDRLockStatusVisible") };

            var b1 = new MultiBinding { Converter = converter };
            b1.Bindings.Add(binding1);
            b1.Bindings.Add(binding3);
            b1.Bindings.Add(binding4);

            var b2 = new MultiBinding { Converter = converter };
            b2.Bindings.Add(binding1);
            b2.Bindings.Add(binding2);
            b2.Bindings.Add(binding5);

            var b3 = new MultiBinding { Converter = converter };
            b3.Bindings.Add(binding1);
            b3.Bindings.Add(binding2);
            b3.Bindings.Add(binding6);

            // One binding, b4, drives both the CDR lock and the CDR SNR elements, so they are
            // always shown or hidden together.
            var b4 = new MultiBinding { Converter = converter };
            b4.Bindings.Add(binding1);
            b4.Bindings.Add(binding2);
            b4.Bindings.Add(binding7);

            grdAOP.SetBinding(VisibilityProperty, b1);
            grdTemperature.SetBinding(VisibilityProperty, b2);
            grdNumberOfSessions.SetBinding(VisibilityProperty, b3);

            grdCDRLock.SetBinding(VisibilityProperty, b4);
            grdCDRSNR.SetBinding(VisibilityProperty, b4);
        }

        #region Properties

        /// <summary>
        /// Because DataContext is this window, XAML can bind to the controller's property grid
        /// through this property.
        /// </summary>
        public Sections.PropertyGridInfo PrpGrdInfo
        {
            get { return MainController.PropertyGridObj; }
        }


        #endregion

        #region code of events
        /// <summary>
        /// All wiring happens only when MainContext exists. The docking manager is assigned to the
        /// controller before its DockStateChanged, DocContainer and ActiveWindowChanged members are
        /// used, and Application.Current.MainWindow is set before the theme is applied.
        /// </summary>
        private void MLWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (MainContext != null)
            {
                // Enabling of the main content follows Controls.EnableMainContext.
                MainContext.SetBinding(IsEnabledProperty, new Binding() { Source = App.Context.Controls, Path = new PropertyPath("EnableMainContext") });
                #region Filter signals panel
                var filterUI = MainController.FiltersTemplateTreeView;
                filterUI.onRequestOpenNode += FilterTemplates_onRequestOpenNode;
                filterUI.onRequestRemoveNode += FilterTemplates_onRequestRemoveNode;
                #endregion

                MainController.DockingManagerObj = dckManager;
                MainController.DevicePropertiesPanelObj.AllowDrop = false; // To avoid corruption of the docking manager when drag the slider's handle and drop it exactly in the docksite
                // The clock input click is routed to HeaderMain_OnClkInputClick.
                MainController.DevicePropertiesPanelObj.OnClkInputClick += HeaderMain_OnClkInputClick; // The popup is used for dialogging therefore we need to do the ask-for-connection on its open KeyDown event

                MainController.DevicePropertiesPanelObj.OnLineratePreviewMouseUp += HeaderMain_OnLineratePreviewMouseUp;
                MainController.DevicePropertiesPanelObj.OnClockFrequencyPreviewMouseUp += DevicePropertiesPanelObj_OnClockFrequencyPreviewMouseUp;

                MainController.DevicePropertiesPanelObj.OnEyeModeClick += HeaderPanelObj_OnEyeModeClick;
                MainController.DevicePropertiesPanelObj.OnChannelSelectionClick += DevicePropertiesPanelObj_OnChannelSelectionClick;
              
                MainController.DevicePropertiesPanelObj.ConfigSettings.OnConfigSettingMenuItemClick += OnMeasurementMenuItemSelected;
                MainController.DevicePropertiesPanelObj.ConfigSettings.OnRun += ConfigSettings_OnRun;
                MainController.DevicePropertiesPanelObj.ConfigSettings.OnPause += ConfigSettings_OnPause;
                MainController.DevicePropertiesPanelObj.ConfigSettings.OnThemeChanged += ConfigSettings_OnThemeChanged;
                MainController.DevicePropertiesPanelObj.ConfigSettings.GaussianFilterValueChanged += ConfigSettings_OnGaussianValueChanged;
                MainController.DevicePropertiesPanelObj.ConfigSettings.OnTurnOffMeasurements += ConfigSettings_OnTurnOffMeasurements;
                MainController.DevicePropertiesPanelObj.ConfigSettings.OnCancelButtonPressed += ConfigSettings_OnCancelButtonPressed;

                // The three selection popups report changes back to this window through these
                // handlers.
                EyeModeSelectionControl.OnChannelModeChange += EyeModeSelectionControl_OnChannelModeChange;
                LineRateSelectionControl.OnLineRateChange += LineRateSelectionControl_OnLineRateChange;
                UCDSOClockSelectionControl.OnClockModeChanged += UCDSOClockSelectionControl_OnClockModeChanged;

                MainController.LeftPanelMeasurementsObj.OnMeasurementMouseClicked += LeftPanelMeasurementsObj_OnMouseClicked;
                MainController.LeftPanelMeasurementsObj.OnRemoveMeasurementClick += LeftPanelMeasurementsObj_OnRemoveMeasurementClick;
                MainController.LeftPanelMeasurementsObj.OnMeasurementPriorityActionTaken += LeftPanelMeasurementsObj_MeasurementPriorityActionTaken;

                MainController.FooterPanelObj.AllowDrop = true;
                // The footer accepts drops, handled by FooterPanelObj_Drop and
                // FooterPanelObj_DragOver.
                MainController.FooterPanelObj.Drop += FooterPanelObj_Drop;
                MainController.FooterPanelObj.DragOver += FooterPanelObj_DragOver;

                MainController.FooterPanelObj.OnMeasurementRemoved += FooterPanelObj_OnMeasurementRemoved;

                MainController.FooterPanelObj.OnClickGroupMeas += FooterPanelObj_OnClickGroupMeas;
                MainController.FooterPanelObj.OnClickGroupSignal += FooterPanelObj_OnClickGroupSignal;

                MainController.OthersSettingsPanelObj.OnAutoScaleButtonPressed += OthersSettingsPanelObj_OnAutoScaleButtonPressed;
    
                MainController.PropertyGridObj.OnSignalPropertyValueChanged += PropertyGridObj_OnSignalPropertyValueChanged;

                App.Context.UserSettings.PropertyChanged += UserSettingsData_OnPropertyChanged;
                App.Context.OnEnabledChannelChanged += Context_OnEnabledChannelChanged;

                pnlDeviceProperties.Content = MainController.DevicePropertiesPanelObj;
                pnlOthersSettings.Content = MainController.OthersSettingsPanelObj;
                pnlHSettings.Content = MainController.HorizontalSettingsPanelObj;
                pnlFilters.Content = MainController.LeftPanelFiltersObj;
                pnlMeasurementsLibrary.Content = MainController.LeftPanelMeasurementsObj;
                // Parameter changes in the signals tree go to OnApplyClick.
                filterUI.OnParamsChanged += OnApplyClick;
                pnlSignals.Content = filterUI;
                pnlPropertyGrid.Content = MainController.PropertyGridObj;
                (MainController.PropertyGridObj.PropertyInfoGrid as ML.MLPropertyGrid).SelectedObjectChanged += PropertyInfoGrid_SelectedObjectChanged;

                // Each controller panel is placed into its docking host, so one instance of each
                // panel is shown.
                pnlMeasurementsDisplay.Content = MainController.FooterPanelObj;

                MainController.PropertyGridObj.OnAutoGeneratingPropertyGridItem += PropertyGridObj_OnAutoGeneratingPropertyGridItem;

                MainController.DockingManagerObj.DockStateChanged += DockingManagerObj_DockStateChanged;

                // The docking manager's DocContainer is treated as a DocumentContainer; a
                // different type gives null here.
                DC = MainController.DockingManagerObj.DocContainer as DocumentContainer;
                DC.TabClosed += DC_TabClosed;
                MainController.DockingManagerObj.ActiveWindowChanged += DockingManagerObj_ActiveWindowChanged;
                var backgroundBrush = new System.Windows.Media.ImageBrush
                {
                    ImageSource = new BitmapImage(new Uri("pack://application:,,,/Images/GraphContainerBackground.jpg"))
                };
                DC.Background = backgroundBrush;
                // The opacity is set on the brush after assignment, which gives the background
                // image 15% opacity.
                DC.Background.Opacity = 0.15;

                # region Online
                // The startup connection popup opens after all handlers are wired, so the
                // connection events find them in place.
                StartupConnectionPopup(sender);

                #endregion

                // Set here because later lookups, such as the auto-scale handler, reach this
                // window through Application.Current.MainWindow.
                Application.Current.MainWindow = this;
                base.ChangeVisual(App.Context.UserSettings.Theme);

                // BeginInit and EndInit bracket the UriSource change so the BitmapImage loads the
                // GIF only once.
                LoadingPanel.LoadingGif.BeginInit();
                LoadingPanel.LoadingGif.UriSource = new Uri("pack://application:,,,/Images/Dark/loading.gif", UriKind.RelativeOrAbsolute);
                LoadingPanel.LoadingGif.EndInit();
               
                #region Temperature popup

                tempPopup = new MLPopup();
                tempPopup.Name = "TempPopup";
                tempPopup.PopupAlignment = PopupAlignment.ParentCenter;
                tempPopup.IsPinnable = true;
                tempPopup.IsMovable = true;
                tempPopup.ConsiderOffset = false;
                tempPopup.IsPinned = true; // To avoid MLPopup from fading
                // A fixed width of 300 with the height left as NaN.
                tempPopup.PopupProperties = new PopupProperties
                {
                    width = 300,
                    height = double.NaN,
                };
                tempPopup.PopupContent = UCTemperatureMonitor;
                #endregion
            }
        }

        /// <summary>
        /// Shows the loading panel, runs Configure on a thread-pool thread, hides the Apply and
        /// Cancel buttons, hides the panel again, and then awaits a single capture. Each step waits
        /// for the one before it.
        /// </summary>
        private async void OthersSettingsPanelObj_OnAutoScaleButtonPressed(object sender, EventArgs e)
        {
            
            Dispatcher.Invoke(() =>
            {
                LoadingPanel.LoadingText = "";

                LoadingPanelProperties properties = new LoadingPanelProperties()
                {
                    BitmapWidth = 130,
                    BitmapHeight = 100,
                    BackgroundOpacity = 0.1,
                    BackgroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF393735")),
                    TextBrush = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Light ? Brushes.Black : Brushes.White,
                    TextSize = 20,
                };

                // MainContext is found through Application.Current.MainWindow, which the Loaded
                // handler set to this window.
                LoadingPanel.ShowLoadingPanel((Application.Current.MainWindow as MainWindow).MainContext, properties);

            }, System.Windows.Threading.DispatcherPriority.Background);

            await Task.Run(() =>
            {
                App.Context.DSODevice.Configure();
                // Runs on the thread-pool thread together with Configure, so the buttons are
                // hidden only after configuration returns.
                App.Context.Controls.ApplyCancelVisible = Visibility.Hidden;

            });

            Dispatcher.Invoke(() =>
            {

                LoadingPanel.HideLoadingPanel((Application.Current.MainWindow as MainWindow).MainContext);

            });

            // The capture starts only after the loading panel is hidden.
            await StartSingleCapture();
        }

        /// <summary>
        /// The handler is removed and then added again, so selecting the same object more than once
        /// leaves a single subscription.
        /// </summary>
        private void PropertyInfoGrid_SelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            if ((d as ML.MLPropertyGrid).SelectedObject == null)
                return;

            ((d as ML.MLPropertyGrid).SelectedObject as BaseFilterParams).PropertyChanged -= PropertyInfoGrid_SelectedObjectPropertyChanged;
            ((d as ML.MLPropertyGrid).SelectedObject as BaseFilterParams).PropertyChanged += PropertyInfoGrid_SelectedObjectPropertyChanged;
        }

        /// <summary>
        /// Keeps App.Context.DirtyFilterParamsList in step with each parameter object's
        /// ParamsChanged flag. The Contains check keeps each object in the list at most once.
        /// </summary>
        private void PropertyInfoGrid_SelectedObjectPropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var cause = sender as BaseFilterParams;

            if (e.PropertyName == "ParamsChanged")
            {
                if (cause.ParamsChanged)
                {
                    if (!App.Context.DirtyFilterParamsList.Contains(cause))
                    {
                        App.Context.DirtyFilterParamsList.Add(cause);
                    }
                }
                else
                {
                    // A cleared flag takes the object out of the list again.
                    App.Context.DirtyFilterParamsList.Remove(cause);
                }
            }
        }

        /// <summary>
        /// Each measurement is removed through the same handler as the left panel's remove click,
        /// with false as the second argument.
        /// </summary>
        private void ConfigSettings_OnTurnOffMeasurements(List<UCMeasurement> measurementsList)
        {
            foreach (UCMeasurement meas in measurementsList)
            {
                LeftPanelMeasurementsObj_OnRemoveMeasurementClick(meas, false);
            }
        }
        #endregion
    }//end of class
}
