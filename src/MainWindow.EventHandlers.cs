/*
 * Window event handlers connect the docking panels, the filter-template tree, the property grid
 * and the device's processing engine. The graphs on screen live in MainController.GraphDictObj,
 * keyed by filter-template Id, and most handlers keep that dictionary, the document tabs and
 * App.Context.Measurements in step when a graph is opened, hidden, closed or invalidated. Start-up
 * follows a fixed order: StartupConnectionPopup shows a Connection control, and its
 * OnConnectionInitialized event runs ConxCtrl_OnConnectionInitialized. That method sets up logging
 * and the status bar, renders the default channel's graph and only then subscribes the three
 * capture callbacks. Those callbacks run with App.Context.LatestSignal, _captureLock and
 * CancellationToken shared between them and push their UI work through the Dispatcher.
 */
using DSOGen3.Factory;
using DSOGen3.Sections;
using DSOGen3.UserControls;
using Fenlato.DSO.DotNet;
using Fenlato.DSO.DotNet.SystemFramework;
using Fenlato.UIUtilities.Chart;
using ML;
using MLFrameWork;
using Syncfusion.UI.Xaml.TreeView.Engine;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds the channel selector from the device's stored display configuration, so after
        /// Cancel the selector shows the device state again rather than whatever was picked in the
        /// settings panel.
        /// </summary>
        private void ConfigSettings_OnCancelButtonPressed(object sender, EventArgs e)
        {
            // Position i in the array is the position in ChannelsInfo (display order), not the
            // channel's ActualIndex.
            var enabledChannels = new bool[App.Context.DSODevice.DisplayConfig.ChannelsInfo.Count];
            for (int i = 0; i < App.Context.DSODevice.DisplayConfig.ChannelsInfo.Count; i++)
            {
                enabledChannels[i] = App.Context.DSODevice.DisplayConfig.ChannelsInfo[i].Enabled;
            }
            ChannelSelectionControl.UpdateChannelIdentifier(enabledChannels);
            ChannelSelectionControl.EnabledChannels = App.Context.DSODevice.ConfigurationData.EnabledChannels;
        }
        /// <summary>
        /// Hides the custom CTLE coefficient rows unless the selected CtleParams has Type Custom;
        /// setting e.Cancel stops the grid from generating that row. For example, with any other
        /// Type, CtleZero1 gets no row, while rows for properties outside the case list are always
        /// generated. The sender must be an MLPropertyGrid with a SelectedObject, because both are
        /// dereferenced without a check.
        /// </summary>
        private void PropertyGridObj_OnAutoGeneratingPropertyGridItem(object sender, AutoGeneratingPropertyGridItemEventArgs e)
        {
            Type selectedType = ((sender as MLPropertyGrid).SelectedObject).GetType();
            PropertyItem property = e.OriginalSource as PropertyItem;

            if (selectedType == typeof(CtleParams))
            {
                // The type is read when the rows are generated, so the visible rows follow the
                // Type at that moment.
                var ctleType = ((sender as MLPropertyGrid).SelectedObject as CtleParams).Type;
                switch (property.Name)
                {
                    case "CtleGain2":
                    case "CtleZero1":
                    case "CtlePole1":
                    case "CtleZero2":
                    case "CtlePole2":
                    case "Amplifier":
                        {
                            e.Cancel = ctleType != CtleType.Custom;
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Only the Hidden state acts: the pane is taken out of the docking manager and, if it
        /// hosts a Graph, that graph leaves GraphDictObj. For example, with graphs A and B open,
        /// hiding A removes A and then opens B's template, which simply activates B's existing
        /// window.
        /// </summary>
        private void DockingManagerObj_DockStateChanged(FrameworkElement sender, DockStateEventArgs e)
        {
            if (e.NewState == DockState.Hidden)
            {
                MainController.DockingManagerObj.Children.Remove(sender);
                if ((sender as Grid).Children[0] is Graph)
                {
                    UIHelpers.RemoveGraph(MainController.GraphDictObj, ((sender as Grid).Children[0] as Graph).ID);
                    if (MainController.GraphDictObj.Count > 0)
                    {
                        // Uses the first entry the dictionary enumerates, finds its tree node and
                        // opens it through the same path as a tree double-open.
                        var filterTemplate = (MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(MainController.GraphDictObj.First().Key).Content as FiltersTemplate);
                        FilterTemplates_onRequestOpenNode(filterTemplate);
                    }
                }
            }
        }

        /// <summary>
        /// After the enabled channels change, the tree is refilled from the processing engine's
        /// templates, the first root node is selected and its FilterParameters go into the property
        /// grid. Any graph whose template no longer exists under its channel's root template is
        /// then removed together with its tab and displayed measurements.
        /// </summary>
        private void Context_OnEnabledChannelChanged(object sender, EnabledChannelChangedEventArgs e)
        {
            MainController.FiltersTemplateTreeView.FillTree(App.Context.DSODevice.ProcessingEngine.FiltersTemplates);
            MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem = MainController.FiltersTemplateTreeView.tvFiltersTemplates.Nodes[0];
            (MainController.PropertyGridObj.PropertyInfoGrid as PropertyGrid).SelectedObject = ((
                MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate)
               .FilterParameters;

            // The keys are copied with ToList because RemoveGraph changes GraphDictObj inside the
            // loop, and changing a dictionary while enumerating it directly throws.
            foreach (var graphID in MainController.GraphDictObj.Keys.ToList())
            {
                // If the channel's root template is null, the ?. skips FindById, the result is
                // null and the graph is treated as gone.
                if (App.Context.FiltersTemplates[MainController.GraphDictObj[graphID].ChannelIndex]?.FindById(graphID) == null 
                    && MainController.GraphDictObj[graphID] != null)
                {
                    UIHelpers.RemoveGraph(MainController.GraphDictObj, graphID);
                    // Each Grid in DC is assumed to hold a Graph as its first child. The break
                    // ends the loop right after Remove, so the modified Items collection is not
                    // enumerated again.
                    foreach (Grid item in DC.Items)
                    {
                        if ((item.Children[0] as Graph).ID == graphID)
                        {
                            DC.Items.Remove(item);
                            break;
                        }
                    }
                    // ToList snapshots the matches first so Remove does not alter the collection
                    // being enumerated.
                    foreach (var item in App.Context.Measurements.DisplayedMeasurements.Where(s => s.ID == graphID).ToList())
                    {
                        App.Context.Measurements.DisplayedMeasurements.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Apply writes the new signal s into the latest capture, in place of the entry with the
        /// template's Id under its channel. If that template has an open graph, the graph is
        /// refreshed and the mode-specific calculation runs. Finally the selected measurements tied
        /// to this template are flagged and, when they belong to the current mode, reapplied.
        /// </summary>
        private void OnApplyClick(FiltersTemplate ft, SignalData s)
        {
            // The channel index is the root template's position in App.Context.FiltersTemplates;
            // the same lookup appears in FilterTemplates_onRequestOpenNode.
            var index = App.Context.FiltersTemplates.ToList().IndexOf(ft.FindRootTemplate());
            App.Context.LatestSignal.Data[index].ReplaceById(ft.Id, s);

            if (DSOGen3.MainController.GetManager().GraphDictObj.ContainsKey(ft.Id))
            {
                Graph g = DSOGen3.MainController.GetManager().GraphDictObj[ft.Id];
                g.DeviceSignal = s;
                // Only CalculateSParam can fill s21Error through ref. The message box comes after
                // RenderSciChart, so the chart is already redrawn when the error appears.
                string s21Error = "";
                if (App.Context.UserSettings.Mode == Modes.S21)
                {
                    App.Context.DSODevice.ConfigurationData.CalculateSParam(s, ref s21Error);
                }
                else if (App.Context.UserSettings.Mode == Modes.Jit)
                {
                    App.Context.DSODevice.ProcessingEngine.CalculateRjAndPj(s);

                }
                RenderSciChart(g);
                if (s21Error != "")
                {
                    MLMsgBox.Show("DSO", s21Error, MessageBoxButton.OK);
                }
            }

            // Example: measurement X is selected for Eye, the current mode is Eye and App.Context
            // holds an X entry for ft.Id. The entry is flagged ValuesNeedUpdate, its overlay is
            // removed from the graph and ApplyMeasurement recreates it. If the modes differ, the
            // entry is only flagged.
            foreach (var measurement in MeasurementsModel.SelectedMeasurements)
            {
                SignalMeasurement sMeasurement = null;
                if (App.Context.SelectedMeasurements.ContainsKey(measurement.MeasurementEnum.Value))
                {
                    sMeasurement = App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Where(meas => meas.SignalId == ft.Id).FirstOrDefault();
                    if (sMeasurement != null)
                    {
                        sMeasurement.ValuesNeedUpdate = true;
                    }
                }
                if (App.Context.SelectedMeasurements.ContainsKey(measurement.MeasurementEnum.Value) &&
                    measurement.SelectedMode == App.Context.UserSettings.Mode &&
                    sMeasurement != null)
                {
                    // The overlay is removed only when a graph for the template is open, but
                    // ApplyMeasurement runs in either case.
                    var graph = MainController.GraphDictObj.Values.Where(g => g.ID == ft.Id).FirstOrDefault();
                    if (graph != null)
                    {
                        MeasurementsFactory.Remove(measurement.MeasurementEnum.Value, graph);
                    }
                    ApplyMeasurement(ft, measurement.MeasurementEnum.Value, true);
                }
            }
        }

        /// <summary>
        /// Acts only in Continuous capture mode. Minimizing while the chart is rendering pauses the
        /// run and records Play as LastRunMode. Any other window state resumes playback when
        /// LastRunMode is Play.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (userSettingsData.CaptureMode == CaptureModes.Continuous)
            {
                if (WindowState == WindowState.Minimized)
                {
                    if (MainController.DevicePropertiesPanelObj.ConfigSettings.IsSciGraphRendering)
                    {
                        MainController.DevicePropertiesPanelObj.ConfigSettings.InvokeRunButton(RunModeEnum.Pause);
                        userSettingsData.LastRunMode = RunModeEnum.Play;
                    }
                }
                else
                {
                    if (userSettingsData.LastRunMode == RunModeEnum.Play)
                    {
                        MainController.DevicePropertiesPanelObj.ConfigSettings.InvokeRunButton(RunModeEnum.Play);
                    }
                }
            }
        }

        private void MainWindow_OnLogoClick(object sender, RoutedEventArgs e)
        {
            // Clicking the logo puts the docking layout back through the docking manager's
            // ResetState.
            MainController.DockingManagerObj.ResetState();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Remove filter template conection
        /// </summary>
        /// <param name="filtersTemplate"></param>
        private void FilterTemplates_onRequestRemoveNode(FiltersTemplate filtersTemplate)
        {
            RemoveFilterTemplate(filtersTemplate);
        }

        /// <summary>
        /// If the template already has a graph, its docking window is activated by the Name of the
        /// Grid that holds the graph. Otherwise the dictionary indexer throws KeyNotFoundException,
        /// and the catch renders a new graph for the template on its root's channel. The graph's
        /// Grid must sit directly in an MLDockingManager, since docContainer is used without a null
        /// check.
        /// </summary>
        private void FilterTemplates_onRequestOpenNode(FiltersTemplate filtersTemplate)
        {
            try
            {
                var graph = MainController.GraphDictObj[filtersTemplate.Id];
                var docContainer = ((graph.Parent as Grid)?.Parent as MLDockingManager);
                docContainer.ActivateWindow((graph.Parent as Grid).Name);
            }
            catch (KeyNotFoundException)
            {
                // IndexOf gives the channel index that RenderFilteredSignal expects, the same way
                // OnApplyClick derives it.
                var index = App.Context.FiltersTemplates.ToList().IndexOf(filtersTemplate.FindRootTemplate());
                RenderFilteredSignal(filtersTemplate, index);
            }

        }

        /// <summary>
        /// Points ApplicationDataManager at a folder named after the executing assembly under the
        /// user's roaming application data. The logs, maintenance and dsoSim subfolder names, the
        /// log file name and the device IP are all set before EnsureDirectoryStructure creates the
        /// folders. For an assembly named X, the log file name is X.log.
        /// </summary>
        private void InitializeLogging(string ip)
        {
            var asmName = Assembly.GetExecutingAssembly().GetName();
            //
            // Establish the path to the log file folder in application's resource folder
            string logFileFolderPath = ApplicationDataManager.RootPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), asmName.Name);
            ApplicationDataManager.LogFileDir = @"logs";

            //
            // Establish the name of the log file
            ApplicationDataManager.LogFileName = asmName.Name + ".log";

            ApplicationDataManager.MaintenanceDir = @"maintenance";

            ApplicationDataManager.SimulationFileDir = @"dsoSim";

            ApplicationDataManager.DeviceIPAddress = ip;
            ///
            /// Set the log file roll over parameters
            Logger.EnableBackups = true;
            Logger.MaxBackups = 5;
            Logger.MaxSize = 1440;

            ///
            // Create the necessary subfolder at startup
            ApplicationDataManager.EnsureDirectoryStructure(ip, true, false, false, true);
        }


        /// <summary>
        /// Blocks the main UI through EnableMainContext and shows the reused startupConnection
        /// popup as a pinned, unmovable, centred 300x200 panel. Each call hosts a new Connection
        /// control whose OnConnectionInitialized event leads to ConxCtrl_OnConnectionInitialized,
        /// and the IP shown in the device panel is cleared beforehand.
        /// </summary>
        private void StartupConnectionPopup(object sender)
        {
            App.Context.Controls.EnableMainContext = false;
            startupConnection.Name = "connectionPopup";
            startupConnection.PopupAlignment = PopupAlignment.Center;
            startupConnection.ClosedOnWindowClose = false;
            Connection connectionControl = new Connection();
            connectionControl.OnConnectionInitialized += ConxCtrl_OnConnectionInitialized;
            startupConnection.PopupContent = connectionControl;
            startupConnection.IsPinned = true;
            startupConnection.IsMovable = false;
            startupConnection.ConsiderOffset = false;
            startupConnection.PopupProperties = new PopupProperties
            {
                width = 300,
                height = 200
            };
            MainController.DevicePropertiesPanelObj.IP = string.Empty;
            MLPopupManager.getManager().ShowPopup(startupConnection, sender);
        }

        /// <summary>
        /// Runs once the Connection control reports a device. It enables logging for that IP,
        /// checks the saved mode against the visible mode buttons, reports channels with invalid
        /// amplitude factors, re-enables the UI, closes the popup, draws the default channel and
        /// starts the capture callbacks and probes.
        /// </summary>
        private void ConxCtrl_OnConnectionInitialized()
        {
            InitializeLogging(App.Context.DSODevice.IpAddress);
            List<UserControls.OperationModeButton> buttons = new List<UserControls.OperationModeButton>();
            //Check if any connected mode is not visible in the gui for other device version
            buttons.Add(MainController.OthersSettingsPanelObj.btnEyeMode);
            buttons.Add(MainController.OthersSettingsPanelObj.btnPatternMode);
            buttons.Add(MainController.OthersSettingsPanelObj.btnSParamMode);
            buttons.Add(MainController.OthersSettingsPanelObj.btnFreqMode);
            buttons.Add(MainController.OthersSettingsPanelObj.btnJitterMode);

            // Each button's Tag must hold a boxed Modes value. If the saved mode's button is
            // hidden on this device, the mode falls back to Eye and the bindings are rebuilt;
            // later buttons are then compared with Eye.
            foreach (var button in buttons)
            {
                if ((Modes)button.Tag == App.Context.UserSettings.Mode && button.Visibility != Visibility.Visible)
                {
                    App.Context.UserSettings.Mode = Modes.Eye;
                    MainController.OthersSettingsPanelObj.InitializeButtonsBindings();
                }
            }

            // Example: ChannelCount 4, channels 0 and 2 active with invalid amplitude, and display
            // positions 0 and 1 for them. The loop builds "Invalid Amplitude Factors (CH 1, 2)".
            // The closing parenthesis is added on the last channel only when the text is
            // non-empty, and the numbers are display positions plus one, not hardware indexes.
            var statusBarMessage = "";
            for (int channel = 0; channel < App.Context.DSODevice.ConfigurationData.ChannelCount; channel++)
            {
                if (App.Context.DSODevice.ConfigurationData.ActiveChannels[channel])
                {
                    var index = App.Context.DSODevice.DisplayConfig.ChannelsInfo.ToList().FindIndex(ch => ch.ActualIndex == channel);
                    if (index != -1 && !App.Context.DSODevice.ConfigurationData.AmplitudeValid[channel])
                    {
                        if (statusBarMessage == "")
                        {
                            statusBarMessage = "Invalid Amplitude Factors (CH " + (index + 1);
                        }
                        else
                        {
                            statusBarMessage = statusBarMessage + ", " + (index + 1);
                        }
                    }
                }
                if (channel == App.Context.DSODevice.ConfigurationData.ChannelCount - 1 && statusBarMessage != "")
                {
                    statusBarMessage = statusBarMessage + ")";
                }
            }

            App.Context.Controls.StatusBarMessageContent = statusBarMessage;
            App.Context.Controls.UpdateStatusbarAOPValue = false;
            App.Context.Controls.EnableMainContext = true;

            string displayVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(_displayBuildNumer ? 4 : 3);
            Title = "DSO Gen3 v" + displayVersion + " - " + App.Context.DSODevice.IpAddress;


            // Invoke is synchronous, so the loading panel inside the Connection control is hidden
            // before the popup that contains it is closed.
            Dispatcher.Invoke(new Action(() =>
            {
                LoadingPanel.HideLoadingPanel((startupConnection.PopupContent as Connection).ConGrd);

            }));
            MLPopupManager.getManager().ClosePopup(startupConnection, true);
            // Existing graphs are cleared before the default channel's template is rendered.
            // First() then requires that the render added at least one graph to GraphDictObj.
            ClearAllGraphs();

            // Runs the same selector refresh as the settings Cancel handler, but only on devices
            // that report a channel selector.
            if (App.Context.DSODevice.DisplayConfig.ChannelSelector == FeatureSupportType.Present)
            {
                var enabledChannels = new bool[App.Context.DSODevice.DisplayConfig.ChannelsInfo.Count];
                for (int i = 0; i < App.Context.DSODevice.DisplayConfig.ChannelsInfo.Count; i++)
                {
                    enabledChannels[i] = App.Context.DSODevice.DisplayConfig.ChannelsInfo[i].Enabled;
                }
                ChannelSelectionControl.UpdateChannelIdentifier(enabledChannels);
                ChannelSelectionControl.EnabledChannels = App.Context.DSODevice.ConfigurationData.EnabledChannels;
            }

            RenderFilteredSignal(App.Context.FiltersTemplates[(int)App.Context.DSODevice.ConfigurationData.DefaultChannel],
                (int)App.Context.DSODevice.ConfigurationData.DefaultChannel);
            MainController.GraphDictObj.First().Value.Active = true;

            // The capture callbacks are attached only after the first graph exists, so partition
            // and completion handling find a populated GraphDictObj.
            App.Context.DSODevice.ProcessingEngine.OnCapturePartitionReceived += ProcessingEngine_OnCapturePartitionReceived;
            App.Context.DSODevice.ProcessingEngine.OnPhaseShifterCaptureDone += ProcessingEngine_OnPhaseShifterCaptureDone;
            App.Context.DSODevice.ProcessingEngine.OnPhaseShifterPartitionError += ProcessingEngine_OnPhaseShifterPartitionError;

            if (App.Context.UserSettings.InitialTheme != App.Context.UserSettings.Theme)
            {
                App.Context.UserSettings.Theme = App.Context.UserSettings.InitialTheme;
            }
            // Shows the PAM4 option in the eye-mode popup according to DisplayConfig.Pam4, passed
            // through the device-feature converter.
            EyeModeSelectionControl.SetBinding(EyeModeSelectionPopup.ShowPam4OptionDependencyProperty, new System.Windows.Data.Binding($"Pam4") { Source = App.Context.DSODevice.DisplayConfig, Converter = App.Context.DeviceFeaturesEnableConverter });

            MainController.DevicePropertiesPanelObj.ConfigSettings.UpdatePNQDoubledCheckboxVisibility(App.Context.DSODevice.ConfigurationData.PatternLength);

            TimeReaderActive = true;
            // The background reader starts only when the device can probe temperature or AOP;
            // TimeReaderActive is set to true in both cases.
            if (App.Context.DSODevice.DisplayConfig.ProbeForTemperature == FeatureSupportType.Present ||
                 App.Context.DSODevice.DisplayConfig.ProbeForAOP == FeatureSupportType.Present)
            {
                TimeReaderWorker.RunWorkerAsync();
            }
            // A simulated device is configured immediately instead of waiting for a user action.
            if (App.Context.DSODevice.ConfigurationData.IsSimulating)
            {
                App.Context.DSODevice.Configure();
            }
        }
        /// <summary>
        /// _captureLock stays held while the synchronous Invoke waits for the user's answer. Until
        /// then, the partition handler's lock and the capture-done pulse are blocked. Yes leaves
        /// args.Cancel false so the engine continues. No cancels the engine and the token, resets
        /// the capture flags and play icon, hides every graph's loading panel, and makes Play the
        /// next run mode.
        /// </summary>
        private void ProcessingEngine_OnPhaseShifterPartitionError(object sender, CaptureErrorEventArgs args)
        {
            lock (_captureLock)
            {
                var result = MessageBoxResult.Yes;
                base.Dispatcher.Invoke(new Action(() =>
                {
                    result = MLMsgBox.Show("DSO", "Error While capturing from device, Continue?", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.No)
                    {
                        args.Cancel = true;
                        CancellationToken.Cancel();
                        App.Context.Controls.IsPhaseShifterProcessing = false;
                        App.Context.Controls.IsCapturing = false;
                        App.Context.Controls.IsContinuousCaptureProcessing = false;
                        App.Context.Controls.PhaseShifterErrorOccured = true;
                        App.Context.Controls.IsVerticalSettingsEnabled = true;
                        App.Context.Controls.PlayPauseImage = "/Images/Dark/PlayIconGray.png";
                        foreach (var graph in MainController.GraphDictObj.Values)
                        {
                            LoadingPanel.HideLoadingPanel(graph.MainGrid);
                        }
                        userSettingsData.NextRunMode = RunModeEnum.Play;
                        App.Context.Controls.IsCaptureButtonEnabled = true;
                    }
                    else
                    {
                        args.Cancel = false;
                    }
                }));
            }
        }
        private void ProcessingEngine_OnPhaseShifterCaptureDone(object sender, CaptureDoneEventArgs args)
        {
            // The success path runs only when neither a cancel nor a phase-shifter error is
            // pending.
            if (!CancellationToken.IsCancellationRequested && !App.Context.Controls.PhaseShifterErrorOccured)
            {

                if (App.Context.DSODevice.ConfigurationData.HasOptical)
                {
                    App.Context.DSODevice.ConfigurationData.GainLevel = App.Context.DSODevice.ConfigurationData.GainLevel;
                    App.Context.DSODevice.ConfigurationData.AOPLevel = App.Context.DSODevice.ConfigurationData.AOPLevel;
                }
                // In Single mode one completed pass ends the processing and unlocks the vertical
                // settings; Continuous mode leaves both as they are.
                App.Context.Controls.NumberOfAquisitionsCaptured++;
                if (userSettingsData.CaptureMode == CaptureModes.Single)
                {
                    App.Context.Controls.IsPhaseShifterProcessing = false;
                    App.Context.Controls.IsVerticalSettingsEnabled = true;
                }
                // UpdateModeGraphs runs synchronously on the UI thread at Background priority, and
                // the measurements are generated only after it and only when a latest signal
                // exists.
                base.Dispatcher.Invoke(UpdateModeGraphs, DispatcherPriority.Background);
                if (App.Context.LatestSignal != null && !App.Context.Controls.PhaseShifterErrorOccured)
                {
                    base.Dispatcher.Invoke(GenerateMeasurements);
                }

                if (App.Context.Controls.PhaseShifterErrorOccured)
                {
                    App.Context.Controls.StatusBarCaptureStatus = CaptureStatus.Error;
                }
                else if (App.Context.Controls.StatusBarCaptureStatus != CaptureStatus.Stopped && App.Context.Controls.IsCapturing == false && App.Context.Controls.IsContinuousCaptureProcessing == false)
                {
                    App.Context.Controls.StatusBarCaptureStatus = CaptureStatus.Ready;
                }
                App.Context.Controls.IsCaptureButtonEnabled = true;
            }
            else if (CancellationToken.IsCancellationRequested)
            {
                // A pause during a pass releases the continuous loop waiting on _captureLock.
                lock (_captureLock)
                {
                    Monitor.Pulse(_captureLock);
                }
            }
            // ResetCaptureDisplay runs even when the capture was cancelled or failed. UpdateModeGraphs and
            // the measurements run only on success.
            base.Dispatcher.Invoke(ResetCaptureDisplay);
        }
        /// <summary>
        /// Called for each captured partition. args.Cancel passes a pending cancel back to the
        /// engine, and the previous LatestSignal is disposed before the new one replaces it. Each
        /// open graph is then pointed at its part of the new signal under _captureLock, and its UI
        /// work is queued synchronously at Background priority.
        /// </summary>
        private void ProcessingEngine_OnCapturePartitionReceived(object sender, CapturePartitionEventArgs args)
        {
            App.Context.Controls.IsCaptureButtonEnabled = true;
            args.Cancel = CancellationToken.IsCancellationRequested;
            App.Context.Controls.NumberOfWaveforms++;
            App.Context.LatestSignal?.Dispose();
            App.Context.LatestSignal = args.Signal;
            App.Context.DSODevice.CapturedSignal = args.Signal;
            foreach (var graph in MainController.GraphDictObj.Values)
            {
                lock (_captureLock)
                {
                    graph.DeviceSignal = args.Signal.FindById(graph.ID);
                }
                base.Dispatcher.Invoke(new Action(() =>
                {
                    // Only on the first waveform, and only when the hide-markers box is explicitly
                    // unchecked, the measurement overlays for this graph and mode are removed. A
                    // null IsChecked does not equal false, so it skips this step.
                    if (MainController.FooterPanelObj.chkbxHideMarkers.IsChecked == false
                        && App.Context.Controls.NumberOfWaveforms == 1)
                    {
                        foreach (var measurement in MeasurementsModel.SelectedMeasurements)
                        {
                            if (App.Context.SelectedMeasurements.ContainsKey(measurement.MeasurementEnum.Value) && measurement.SelectedMode == App.Context.UserSettings.Mode)
                            {
                                foreach (var meas in App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value])
                                {
                                    if (meas.SignalId == graph.ID)
                                    {
                                        MeasurementsFactory.Remove(measurement.MeasurementEnum.Value, graph);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // S21 and Jit modes are not redrawn per partition; OnApplyClick renders them
                    // after their own calculation.
                    if (CancellationToken.IsCancellationRequested == false
                        && App.Context.UserSettings.Mode != Modes.S21
                        && App.Context.UserSettings.Mode != Modes.Jit)
                    {
                        RenderSciChart(graph, null, null, false);
                    }
                }), DispatcherPriority.Background);
            }
        }
        /// <summary>
        /// Switching to a pane that holds a Graph makes that graph active in GraphDictObj, moves
        /// any open marker session to it, and syncs the tree and property grid. If the pane's first
        /// child is not a Graph, nothing happens.
        /// </summary>
        private void DockingManagerObj_ActiveWindowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is Grid)
            {
                var graph = (e.NewValue as Grid).Children[0] as Graph;
                if (graph != null)
                {
                    var currentGraph = UIHelpers.GetActiveGraph(MainController.GraphDictObj);
                    UIHelpers.SetActiveGraph(MainController.GraphDictObj, graph.ID);

                    if (currentGraph != null)
                    {
                        // Back up Histogram 
                        var isHistEnabled = false;
                        // Example: markers are open on graph A with the histogram on, and graph B
                        // becomes active. A's polygon is hidden and the histogram flag moves to B.
                        // A's markers are removed and the popup closed, then G_OnMarkerClick
                        // reopens markers on B and UcHistogram_OnDoneClicked restores B's
                        // histogram.
                        if (markersControl != null && markerPopup.IsOpen)
                        {
                            if (currentGraph.HistogramEnabled == true)
                            {
                                currentGraph.GraphManager.HideAnnotation("Polygon");
                                currentGraph.HistogramEnabled = false;
                                graph.HistogramEnabled = true;
                                isHistEnabled = true;
                            }

                            markersControl.Graph.GraphManager.RemoveMarkers();
                            markersControl.Graph.GraphControls.btnMarkers.ToggleButtonIsChecked = false;
                            // calls the close and deactivate markers method
                            if (markerPopup.IsOpen)
                            {
                                markerPopup.Close();
                            }

                            G_OnMarkerClick(graph, null);

                            if (isHistEnabled == true)
                            {
                                UcHistogram_OnDoneClicked(graph);
                            }
                        }
                    }
                    graph.Active = true;
                    // If no tree node matches the graph ID, the ?. chain sets the property grid's
                    // SelectedObject to null instead of throwing.
                    MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem = (MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(graph.ID));
                    (MainController.PropertyGridObj.PropertyInfoGrid as PropertyGrid).SelectedObject = ((MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode)?.Content as FiltersTemplate)
                        ?.FilterParameters;
                }
            }
        }

        /// <summary>
        /// Returns true only if SaveDockState returns without throwing; any exception is swallowed
        /// and reported as false. The default empty layoutDir is passed on unchanged.
        /// </summary>
        public bool SaveDockingState(string layoutDir = "")
        {
            bool retVal = false;
            try
            {
                MainController.DockingManagerObj.SaveDockState(layoutDir);
                retVal = true;
            }
            catch (Exception)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Unlike SaveDockingState, this returns the manager's own result, and exceptions from
        /// LoadDockState reach the caller.
        /// </summary>
        public bool LoadDockingState(string layoutDir)
        {
            return MainController.DockingManagerObj.LoadDockState(layoutDir);
        }

        private void DC_TabClosed(object sender, CloseTabEventArgs e)
        {
            Graph targetGraph = null;
            // Collects the graphs whose Grid is still inside the container after the tab closed;
            // items that are not a Grid with a Graph first child are ignored.
            List<Graph> availableGraphList = new List<Graph>();
            foreach (var item in ((sender as DocumentContainer).Items))
            {
                if (item is Grid && (item as Grid).Children[0] is Graph)
                {
                    Graph graph = (item as Grid).Children[0] as Graph;
                    availableGraphList.Add(graph);
                }
            }
            // The closed tab is taken to be the first dictionary graph that no longer has a Grid
            // in the container. Only that one graph and its displayed measurements are removed per
            // close; when every graph still has its Grid, nothing is removed.
            foreach (var graphItem in MainController.GraphDictObj.Values)
            {
                if (availableGraphList.Where(g => g.ID.Equals(graphItem.ID)).FirstOrDefault() == null)
                {
                    targetGraph = graphItem;
                    break;
                }
            }

            if (targetGraph != null)
            {
                UIHelpers.RemoveGraph(MainController.GraphDictObj, targetGraph.ID);
                // ToList snapshots the matching measurements so they can be removed from the same
                // collection.
                foreach (var item in App.Context.Measurements.DisplayedMeasurements.Where(s => s.ID == targetGraph.ID).ToList())
                {
                    App.Context.Measurements.DisplayedMeasurements.Remove(item);
                }
            }
        }
        /// <summary>
        /// Stores the chosen signal coding in the user settings and shows the Apply/Cancel
        /// controls; this method sends nothing to the device.
        /// </summary>
        private void EyeModeSelectionControl_OnChannelModeChange(SignalCodingEnum mode)
        {
            userSettingsData.SignalCoding = mode;
            floatingPopup.Close();
            App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
        }

        /// <summary>
        /// Writes the line rate to the device configuration and mirrors it into the settings panel
        /// so both show the same value.
        /// </summary>
        private void LineRateSelectionControl_OnLineRateChange(double linerate)
        {
            App.Context.DSODevice.ConfigurationData.LineRate = linerate;
            MainController.DevicePropertiesPanelObj.ConfigSettings.LineRate = linerate;
        }

        /// <summary>
        /// Only the device configuration's InputFrequency is updated; no panel value is set here.
        /// </summary>
        private void UCDSOClockSelectionControl_OnClockModeChanged(double clockFrequency)
        {
            App.Context.DSODevice.ConfigurationData.InputFrequency = clockFrequency;
        }
    }
}
