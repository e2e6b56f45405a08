
/*
 * Handles main-window events for a capture display. It applies filter and theme changes to every
 * graph, opens small selection popups, tears the session down on disconnect, and adds, removes,
 * clears and exports measurements. Graphs are reached through MainController.GraphDictObj. Most
 * popups reuse the single floatingPopup, so a property one handler sets stays in effect for a
 * later handler that doesn't set it. Measurement state is spread over several collections
 * (MeasurementsModel.SelectedMeasurements, App.Context.SelectedMeasurements,
 * App.Context.Measurements.DisplayedMeasurements, each graph's MeasurementsData and the footer's
 * ExpandedGroups keys), and the removal paths walk these one after another. Disconnect tears down
 * in a fixed order and, when no step throws, ends by disposing the device.
 */
using Syncfusion.Windows.Tools.Controls;

using Syncfusion.Windows.PropertyGrid;

using DSOGen3.UserControls;


using Microsoft.Win32;

using System;

using System.Collections.Generic;

using System.ComponentModel;


using System.Linq;


using System.Windows;

using System.Windows.Controls;

using System.Windows.Controls.Primitives;

using System.Windows.Input;

using Fenlato.DSO.DotNet;

using ML;

using DSOGen3.Sections;

using System.IO;


using Microsoft.Win32.SafeHandles;



#pragma warning restore SF5006

namespace DSOGen3
{
    /// <summary>

    /// Interaction logic for MainWindow.xaml

    /// </summary>

    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged

    {

        private void ConfigSettings_OnGaussianValueChanged(double value)
        {
            // The lock is held across the whole redraw, so the new filter value and every graph's
            // render are applied together with respect to other code locking _captureLock. Graphs with
            // no signal are skipped.
            lock (_captureLock)
            {
                // The value is set before the loop, so it is already in place when each graph
                // below is redrawn and autoscaled.
                GaussianFilterValue = value;
                foreach (Graph g in MainController.GraphDictObj.Values)
                {
                    if (g != null && g.DeviceSignal != null)
                    {
                        RenderSciChart(g, null, null, true);
                        AutoScaleAllGraphs(g);
                    }
                }
            }
        }

        private void ConfigSettings_OnThemeChanged(MLThemes.Themes theme)

        {
            LoadingPanel.LoadingText = "Loading Theme....";
            // The loading panel's look is rebuilt on every theme change. The background brush is
            // one fixed color whatever the theme, while the text brush follows the current theme.
            LoadingPanelProperties loadingPanelProperties = new LoadingPanelProperties();
            loadingPanelProperties.BitmapWidth = 130;
            loadingPanelProperties.BitmapHeight = 100;
            loadingPanelProperties.BackgroundOpacity = 0.1;
            loadingPanelProperties.BackgroundBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF393735"));
            // Light gives black text and any other theme gives white.
            loadingPanelProperties.TextBrush = App.Context.UserSettings.Theme == MLThemes.Themes.Light ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.White;
            loadingPanelProperties.TextSize = 20.0;
            LoadingPanel.ShowLoadingPanel(MainContext, loadingPanelProperties);
            // ContextIdle is below Render priority, so queued render work, including showing the
            // loading panel just requested, can run before this block does the theme switch.
            Dispatcher.Invoke(() =>
            {
                // save Docking State before theme change
                SaveDockingState(System.IO.Path.Combine(MLFrameWork.ApplicationDataManager.GetLayoutsFilePath(MLFrameWork.ApplicationDataManager.DeviceIPAddress, ""), "Layout2.xml"));
                // Window visuals switch first, then each graph and the property grid are brought
                // to the same theme.
                this.ChangeVisual(App.Context.UserSettings.Theme);

                foreach (DSOGen3.Sections.Graph g in MainController.GraphDictObj.Values)
                {
                    var sciGraph = ML.Helpers.FindChildByName<DSOGraphManager.SciGraph>(g, "graph");
                    // Dark maps to the dark graph theme. Every other theme, not only Light, maps
                    // to the light one.
                    sciGraph.SetGraphTheme(App.Context.UserSettings.Theme == MLThemes.Themes.Dark ? DSOGraphManager.GraphTheme.Dark : DSOGraphManager.GraphTheme.Light);
                }

                this.MainController.PropertyGridObj.PropertyInfoGrid.ChangeVisual(App.Context.UserSettings.Theme);
                // The panel is hidden before the layout is reloaded. The reload builds the same
                // Layout2.xml path the save above wrote, so it reads back exactly the layout saved
                // before the switch.
                LoadingPanel.HideLoadingPanel(MainContext);
                // reload Docking State after theme change
                LoadDockingState(System.IO.Path.Combine(MLFrameWork.ApplicationDataManager.GetLayoutsFilePath(MLFrameWork.ApplicationDataManager.DeviceIPAddress, ""), "Layout2.xml"));
            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void DevicePropertiesPanelObj_OnChannelSelectionClick(object sender, EventArgs e)
        {
            // Channel count and button state are refreshed before the popup is sized, because the
            // visibility flags read below decide its width and height.
            ChannelSelectionControl.ChannelCount = App.Context.DSODevice.DisplayConfig.ChannelsInfo.Count;
            ChannelSelectionControl.UpdateButtonsState();
            // floatingPopup is shared with the line-rate, clock and eye-mode popups. This handler
            // sets no alignment, movability or opacity, so those keep whatever value the last
            // handler left.
            floatingPopup.PopupContent = ChannelSelectionControl;

            // Each of the first four channels that is visible adds 90, and 10 more is always
            // added. Three visible channels give 3*90+10 = 280, and none gives 10.
            int width = (ChannelSelectionControl.ChannelOneVisible ? 90 : 0)
                + (ChannelSelectionControl.ChannelTwoVisible ? 90 : 0)
                + (ChannelSelectionControl.ChannelThreeVisible ? 90 : 0)
                + (ChannelSelectionControl.ChannelFourVisible ? 90 : 0) + 10;

            // Channel five only affects the height, 130 instead of 100.
            int height = ChannelSelectionControl.ChannelFiveVisible ? 130 : 100;

            floatingPopup.PopupProperties = new PopupProperties() { width = width, height = height };

            MLPopupManager.getManager().ShowPopup(floatingPopup, sender, false, false);
            floatingPopup.ChangeVisual(App.Context.UserSettings.Theme);
        }

        private void HeaderPanelObj_OnEyeModeClick(object sender, EventArgs e)
        {
            // Height is 200 when the device reports PAM4 as supported and 130 for any other
            // support value. Width stays 130 either way.
            double height = App.Context.DSODevice.DisplayConfig.Pam4 == Fenlato.DSO.DotNet.SystemFramework.FeatureSupportType.Supported ? 200 : 130;
            floatingPopup.PopupContent = EyeModeSelectionControl;
            floatingPopup.PopupAlignment = ML.PopupAlignment.TopCenter;
            floatingPopup.PopupProperties = new PopupProperties() { width = 130, height = height };

            MLPopupManager.getManager().ShowPopup(floatingPopup, sender, false, false);
        }

        private void HeaderMain_OnLineratePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Preselects the device's current line rate, so the popup opens showing it.
            LineRateSelectionControl.SelectedLineRate = App.Context.DSODevice.ConfigurationData.LineRate;
            floatingPopup.PopupAlignment = ML.PopupAlignment.TopCenter;
            floatingPopup.IsMovable = true;
            floatingPopup.IsPinnable = false;
            floatingPopup.ConsiderOffset = false;
            floatingPopup.PopupContent = LineRateSelectionControl;
            floatingPopup.PopupProperties = new PopupProperties() { width = 130, height = 200 };
            MLPopupManager.getManager().ShowPopup(floatingPopup, sender, false, false);
            floatingPopup.ChangeVisual(App.Context.UserSettings.Theme);
        }

        private void DevicePropertiesPanelObj_OnClockFrequencyPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            UCDSOClockSelectionControl.LineRate = App.Context.DSODevice.ConfigurationData.LineRate;
            // Both clock fields start from the sampling frequency as text, so they show the same
            // value when the popup opens.
            UCDSOClockSelectionControl.ClockBypassFrequency = UCDSOClockSelectionControl.ClockFrequency = App.Context.DSODevice.ConfigurationData.SamplingFrequency.ToString();
            floatingPopup.PopupAlignment = ML.PopupAlignment.TopCenter;
            floatingPopup.IsMovable = true;
            floatingPopup.IsPinnable = false;
            floatingPopup.ConsiderOffset = false;
            // This 0.8 opacity stays on floatingPopup for later popups that don't set their own,
            // such as the channel-selection and eye-mode ones.
            floatingPopup.PopupOpacity = 0.8;
            floatingPopup.PopupContent = UCDSOClockSelectionControl;
            floatingPopup.PopupProperties = new PopupProperties() { width = 150, height = 240 };
            MLPopupManager.getManager().ShowPopup(floatingPopup, sender, false, false);
            floatingPopup.ChangeVisual(App.Context.UserSettings.Theme);
        }

        private void HeaderMain_OnClkInputClick(object sender, RoutedEventArgs e)
        {
        }

        private void ClearAllGraphs()
        {
            // Walks Children from the end, so removing an entry doesn't shift the index of entries
            // not yet visited. Only Grid children are removed.
            for (int i = MainController.DockingManagerObj.Children.Count - 1; i >= 0; i--)
            {
                if (MainController.DockingManagerObj.Children[i] is Grid)
                {
                    var grid = MainController.DockingManagerObj.Children[i] as Grid;
                    MainController.DockingManagerObj.Children.Remove(grid);
                }
            }
            // Each graph is disposed before the dictionary is cleared, so every graph held in
            // GraphDictObj gets disposed.
            foreach (Sections.Graph g in MainController.GraphDictObj.Values)
            {
                g.Dispose();
            }
            MainController.GraphDictObj.Clear();
        }
        private async void Disconnect()
        {
            // The whole teardown sits in one try whose catch discards the exception. A throw at
            // any step, including the awaited pause, silently skips every step after it.
            try
            {
                TimeReaderActive = false;
                // Selects measurements that are in the optical-only or electrical-only lists from
                // both the dark and light amplitude collections. These queries are lazy and run
                // only when enumerated.
                var opticalToRemove = MainController.LeftPanelMeasurementsObj.amplitudeMeasurements_Dark.Value
                    .Where(ucm => App.Context.OpticalOnlyMeasurementsList.Contains(ucm.MeasurementEnum.Value) || App.Context.ElectricalOnlyMeasurementsList.Contains(ucm.MeasurementEnum.Value));
                var opticalToRemoveLight = MainController.LeftPanelMeasurementsObj.amplitudeMeasurements_Light.Value
                    .Where(ucm => App.Context.OpticalOnlyMeasurementsList.Contains(ucm.MeasurementEnum.Value) || App.Context.ElectricalOnlyMeasurementsList.Contains(ucm.MeasurementEnum.Value));

                // ToList takes a snapshot of the matches first, because removing from the
                // collection the Where is still reading would break the enumeration.
                foreach (var ucm in opticalToRemove.ToList())
                {
                    MainController.LeftPanelMeasurementsObj.amplitudeMeasurements_Dark.Value.Remove(ucm);
                }
                foreach (var ucm in opticalToRemoveLight.ToList())
                {
                    MainController.LeftPanelMeasurementsObj.amplitudeMeasurements_Light.Value.Remove(ucm);
                }

                MainController.LeftPanelMeasurementsObj.Added = false;
                // update eye measurement sections
                MainController.LeftPanelMeasurementsObj.ReBindEyeMeasurementGrids();
                // Capture is paused and awaited before the engine stops. The latest signal is then
                // dropped, and its dirty flag is reset along with it.
                await ConfigSettings_OnPause();
                StopProcessingEngine();
                App.Context.LatestSignal = null;
                App.Context.IsLatestSignalDirty = false;
                StartupConnectionPopup(this);
                // Graphs and the filter template tree are emptied only after the engine has
                // stopped and the startup connection popup was requested.
                ClearAllGraphs();
                MainController.FiltersTemplateTreeView.tvFiltersTemplates.Nodes.Clear();
                App.Context.Measurements.DisplayedMeasurements.Clear();
                // Iterates a copy because SelectedMeasurements is cleared further down. For each
                // measurement, the toggle is unchecked in the first dark and the first light
                // filter group holding its MeasurementEnum, and break ends the search at that
                // group.
                foreach (var mesInfo in new List<UCMeasurement>(MeasurementsModel.SelectedMeasurements).ToList())
                {
                    foreach (var d in MainController.LeftPanelMeasurementsObj.Filters_Dark)
                    {
                        var selected = d.Value.Where(m => m.MeasurementEnum == mesInfo.MeasurementEnum).FirstOrDefault();
                        if (selected != null)
                        {
                            selected.tbtn.ToggleButtonIsChecked = false;
                            break;
                        }
                    }
                    foreach (var d in MainController.LeftPanelMeasurementsObj.Filters_Light)
                    {
                        var selected = d.Value.Where(m => m.MeasurementEnum == mesInfo.MeasurementEnum).FirstOrDefault();
                        if (selected != null)
                        {
                            selected.tbtn.ToggleButtonIsChecked = false;
                            break;
                        }
                    }
                }
                // This must be read before the next line resets both flags. Computed afterwards,
                // it would always be false.
                bool accumulatedWithPhaseShifter = App.Context.DSODevice.ConfigurationData.UsePhaseShifter && App.Context.DSODevice.ConfigurationData.Accumulate;
                App.Context.DSODevice.ConfigurationData.Accumulate = App.Context.DSODevice.ConfigurationData.UsePhaseShifter = false;
                MeasurementsModel.SelectedMeasurements.Clear();
                MainController.FooterPanelObj.ExpandedGroups.Clear();
                App.Context.Controls.IsVerticalSettingsEnabled = true;
                MainController.DevicePropertiesPanelObj.ConfigSettings.cmbPattern.IsEnabled = true;
                MainController.DevicePropertiesPanelObj.ConfigSettings.hlkMode.IsEnabled = true;

                // Both processing-engine handlers are detached only when accumulation and the
                // phase shifter were on together before the reset.
                if (accumulatedWithPhaseShifter)
                {
                    App.Context.DSODevice.ProcessingEngine.OnCapturePartitionReceived -= ProcessingEngine_OnCapturePartitionReceived;
                    App.Context.DSODevice.ProcessingEngine.OnPhaseShifterCaptureDone -= ProcessingEngine_OnPhaseShifterCaptureDone;
                }
                App.Context.SelectedMeasurements.Clear();
                // Disposing the device is the last step, after the lists and flags above have been
                // reset.
                App.Context.DSODevice.Dispose();
            }
            catch (Exception ex)
            {
            }
        }

        private void LeftPanelMeasurementsObj_MeasurementPriorityActionTaken(UCMeasurement measurement)
        {
        }

        private async void LeftPanelMeasurementsObj_OnMouseClicked(object sender)
        {
            // sender is cast with as. The toggle is checked first, then unchecked again and the
            // selection dropped if the mask measurement's cancel button was clicked.
            var ucm = sender as UCMeasurement;
            ucm.tbtn.ToggleButtonIsChecked = true;
            if (ucm.IsMaskMeasurementCancelButtonClicked)
            {
                ucm.tbtn.ToggleButtonIsChecked = false;
                return;
            }
            // Only a click that passes the cancel check reaches OnMeasurementSelected, with the
            // original sender.
            OnMeasurementSelected(sender, EventArgs.Empty);
        }

        private void Wnd_Deactivated(object sender, EventArgs e)
        {
            // Closes whichever window raised the event once it loses activation. Any exception
            // from the cast or from Close is discarded.
            try
            {
                (sender as MLChromelessWindow).Close();
            }
            catch (Exception ex)
            {
            }
        }

        public void ClearAllMeasurement()
        {
            // Iterates a ToList snapshot of the selected measurements. Entries whose tbtn isn't an
            // MLToggleButton are skipped here, but they are still dropped by the two Clear calls
            // at the end.
            foreach (var measurement in MeasurementsModel.SelectedMeasurements.ToList())
            {
                ML.MLToggleButton selectedToggleButton = measurement.tbtn as ML.MLToggleButton;
                if (selectedToggleButton != null)
                {
                    //** Clear Expended Results in Bottom panel at Grid.le work more .
                    //-- based on selected item in Grid at bottom panel ..
                    if (MainController.FooterPanelObj.btnSigFiGrp.Selected)
                    {
                        // In signal/filter grouping, a top-level group's key is forgotten when its
                        // only subgroup is this measurement. The per-graph keys are removed in the
                        // graph loop below.
                        foreach (var item in MainController.FooterPanelObj.measurementsGrid.View.Groups)
                        {
                            if (item.Groups.Count == 1 && item.Groups[0].Key.Equals(measurement.MeasurementContent))
                            {
                                if (MainController.FooterPanelObj.ExpandedGroups.Contains(item.Key.ToString()))
                                {
                                    MainController.FooterPanelObj.ExpandedGroups.Remove(item.Key.ToString());
                                }
                            }
                        }
                    }
                    else if (MainController.FooterPanelObj.btnMeaGrp.Selected)
                    {
                        // In measurement grouping, the keys are the measurement's content alone
                        // and the content joined with each inner group key. For content "M" and
                        // inner group "S", the keys "MS" and "M" are removed.
                        foreach (var item in MainController.FooterPanelObj.measurementsGrid.View.Groups)
                        {
                            if (item.Key.ToString().Equals(measurement.MeasurementContent))
                            {
                                foreach (var innerItem in item.Groups)
                                {
                                    if (MainController.FooterPanelObj.ExpandedGroups.Contains(item.Key.ToString() + innerItem.Key.ToString()))
                                    {
                                        MainController.FooterPanelObj.ExpandedGroups.Remove(item.Key.ToString() + innerItem.Key.ToString());
                                    }
                                }
                            }
                        }
                        if (MainController.FooterPanelObj.ExpandedGroups.Contains(measurement.MeasurementContent))
                        {
                            MainController.FooterPanelObj.ExpandedGroups.Remove(measurement.MeasurementContent);
                        }
                    }

                    // For every graph, MeasurementsData is cleared entirely, not just this
                    // measurement's entries, before this enum's line measurement is removed.
                    foreach (Sections.Graph g in MainController.GraphDictObj.Values)
                    {
                        g.MeasurementsData.Clear();
                        // A failure removing one graph's line measurement is discarded, so the
                        // remaining graphs and measurements are still cleared.
                        try
                        {
                            DSOGen3.Factory.LineMeasurementFactory.Remove(measurement.MeasurementEnum.ToString(), g, true);
                        }
                        catch (Exception ex)
                        {
                        }

                        if (MainController.FooterPanelObj.btnSigFiGrp.Selected)
                        {
                            // Per-graph keys in signal/filter grouping are the title followed by
                            // the content. Graph "G1" with content "M" gives "G1M".
                            if (MainController.FooterPanelObj.ExpandedGroups.Contains(g.Title + measurement.MeasurementContent))
                            {
                                MainController.FooterPanelObj.ExpandedGroups.Remove(g.Title + measurement.MeasurementContent);
                            }
                        }
                        var ucMeasurement = g.LstSelectedMeasurements.Where(m => m.MeasurementEnum == measurement.MeasurementEnum).FirstOrDefault();
                        if (ucMeasurement != null)
                        {
                            ucMeasurement.MeasurementDetail.Clear();
                        }
                    }
                    // ToList copies the matches first, since DisplayedMeasurements is the
                    // collection being changed.
                    foreach (var item in App.Context.Measurements.DisplayedMeasurements.Where(md => md.MeasurementEnum == measurement.MeasurementEnum).ToList())
                    {
                        App.Context.Measurements.DisplayedMeasurements.Remove(item);
                    }
                    measurement.MeasurementDetail.Clear();

                    selectedToggleButton.ToggleButtonIsChecked = false;
                }
            }

            // Both selection lists are emptied after the loop, whatever the toggle check inside it
            // found.
            MeasurementsModel.SelectedMeasurements.Clear();
            App.Context.SelectedMeasurements.Clear();
        }
        public void ExportAllMeasurement()
        {
            // A WinForms save dialog limited to .csv and opening on the Desktop. Cancelling writes
            // nothing.
            System.Windows.Forms.SaveFileDialog MeasurementSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            MeasurementSaveFileDialog.Filter = "csv files (*.csv)|*.csv";
            MeasurementSaveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            if (MeasurementSaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(MeasurementSaveFileDialog.FileName);
                // Nine columns, followed by one row per DisplayedMeasurements entry in collection
                // order, with fields joined by commas.
                sw.WriteLine("Signal,Measurement,MeasurementDetail,Mode,Value,Min,Max,Average,Standard Deviation");
                foreach (var item in App.Context.Measurements.DisplayedMeasurements)
                {
                    sw.WriteLine(item.SignalName + "," + item.MeasurementName + "," + item.ValueName + "," + item.SelectedMode.ToString() + "," + item.Value.ToString()
                                    + "," + item.Min.ToString() + "," + item.Max.ToString() + "," + item.Average + "," + item.StandardDeviation);
                }
                // Close flushes the buffered rows and releases the file.
                sw.Close();
            }
        }
        private void LeftPanelMeasurementsObj_OnRemoveMeasurementClick(object sender, bool selected)
        {
            var measurement = sender as UCMeasurement;

            if (measurement != null)
            {
                ML.MLToggleButton selectedToggleButton = measurement.tbtn as ML.MLToggleButton;
                if (selectedToggleButton != null)
                {
                    // Drops the first selected entry with the same MeasurementEnum. The clean-up
                    // that follows mirrors ClearAllMeasurement, applied to this one measurement.
                    MeasurementsModel.SelectedMeasurements.Remove(MeasurementsModel.SelectedMeasurements.Where(m => m.MeasurementEnum == measurement.MeasurementEnum).FirstOrDefault());

                    //** Clear Expended Results in Bottom panel at Grid.le work more .
                    //-- based on selected item in Grid at bottom panel ..
                    if (MainController.FooterPanelObj.btnSigFiGrp.Selected)
                    {
                        foreach (var groupItem in MainController.FooterPanelObj.measurementsGrid.View.Groups)
                        {
                            if (groupItem.Groups.Count == 1 && groupItem.Groups[0].Key.Equals(measurement.MeasurementContent))
                            {
                                if (MainController.FooterPanelObj.ExpandedGroups.Contains(groupItem.Key.ToString()))
                                {
                                    MainController.FooterPanelObj.ExpandedGroups.Remove(groupItem.Key.ToString());
                                }
                            }
                        }
                    }
                    else if (MainController.FooterPanelObj.btnMeaGrp.Selected)
                    {
                        foreach (var groupItem in MainController.FooterPanelObj.measurementsGrid.View.Groups)
                        {
                            if (groupItem.Key.ToString().Equals(measurement.MeasurementContent))
                            {
                                foreach (var innerItem in groupItem.Groups)
                                {
                                    if (MainController.FooterPanelObj.ExpandedGroups.Contains(groupItem.Key.ToString() + innerItem.Key.ToString()))
                                    {
                                        MainController.FooterPanelObj.ExpandedGroups.Remove(groupItem.Key.ToString() + innerItem.Key.ToString());
                                    }
                                }
                            }
                        }
                        if (MainController.FooterPanelObj.ExpandedGroups.Contains(measurement.MeasurementContent))
                        {
                            MainController.FooterPanelObj.ExpandedGroups.Remove(measurement.MeasurementContent);
                        }
                    }

                    foreach (Sections.Graph g in MainController.GraphDictObj.Values)
                    {
                        g.MeasurementsData.Clear();
                        // Unlike in ClearAllMeasurement, this call has no try, so an exception
                        // here leaves the handler before the later clean-up steps.
                        DSOGen3.Factory.LineMeasurementFactory.Remove(measurement.MeasurementEnum.ToString(), g, true);
                        if (MainController.FooterPanelObj.btnSigFiGrp.Selected)
                        {
                            if (MainController.FooterPanelObj.ExpandedGroups.Contains(g.Title + measurement.MeasurementContent))
                            {
                                MainController.FooterPanelObj.ExpandedGroups.Remove(g.Title + measurement.MeasurementContent);
                            }
                        }
                        var ucMeasurement = g.LstSelectedMeasurements.Where(m => m.MeasurementEnum == measurement.MeasurementEnum).FirstOrDefault();
                        if (ucMeasurement != null)
                        {
                            ucMeasurement.MeasurementDetail.Clear();
                        }
                    }
                    // Matches by MeasurementEnum and copies the matches with ToList before
                    // removing them from the same collection.
                    foreach (var item in App.Context.Measurements.DisplayedMeasurements.Where(md => md.MeasurementEnum == measurement.MeasurementEnum).ToList())
                    {
                        App.Context.Measurements.DisplayedMeasurements.Remove(item);
                    }
                    measurement.MeasurementDetail.Clear();

                    selectedToggleButton.ToggleButtonIsChecked = false;
                }
            }
        }

        private void LeftPanelObj_OnMeasurementClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // An entry counts as already added when its MeasurementName equals this measurement's
            // MeasurementContent. In that case a message is shown and the toggle is left as it
            // was.
            var measurement = sender as UCMeasurement;
            ML.MLToggleButton selectedToggleButton = measurement.tbtn as ML.MLToggleButton;
            if (selectedToggleButton != null)
            {
                foreach (var measurementItem in App.Context.Measurements.DisplayedMeasurements)
                {
                    if (measurementItem.MeasurementName.Equals(measurement.MeasurementContent))
                    {
                        ML.MLMsgBox.Show("DSO", string.Format("Measurement : {0} Already Added ", measurement.MeasurementContent), MessageBoxButton.OK);
                        return;
                    }
                }

                selectedToggleButton.ToggleButtonIsChecked = true;
            }
        }

        /// <summary>
        /// graph.Parent must be a Grid or the casts throw. A desiredratio of 0 means no fixed ratio
        /// and sets the graph's size back to auto with NaN.
        /// </summary>
        public void FitGraphToAspectRatio(Sections.Graph graph, double desiredratio = 0)
        {
            // Any nonzero ratio is read as width over height, so 1.5 asks for a graph half again
            // as wide as it is tall.
            if (desiredratio != 0)
            {
                // A parent wider than the ratio lets height set the size. For an 800x400 parent
                // and ratio 1.5, 2 > 1.5 gives width 400*1.5 = 600 and height 400. A zero height
                // with a nonzero width makes the quotient infinite and lands here with width 0.
                if (((Grid)graph.Parent).ActualWidth / ((Grid)graph.Parent).ActualHeight > desiredratio)
                {
                    graph.Width = ((Grid)graph.Parent).ActualHeight * desiredratio;
                    graph.Height = ((Grid)graph.Parent).ActualHeight;
                }
                else
                {
                    // A parent at or below the ratio lets width set the size. For a 600x400 parent
                    // and ratio 2, 1.5 < 2 gives height 600/2 = 300 and width 600. Equal ratios
                    // fill the parent exactly.
                    graph.Height = ((Grid)graph.Parent).ActualWidth / desiredratio;
                    graph.Width = ((Grid)graph.Parent).ActualWidth;
                }
            }
            else
            {
                graph.Width = double.NaN;
                graph.Height = double.NaN;
            }
        }

        private void G_OnHistogramClick(Graph graph, EventArgs e)
        {
            // Graphs without a signal get no histogram popup.
            if (graph.DeviceSignal == null)
                return;
            // A new popup is built on every click rather than reusing the shared floatingPopup.
            MLPopup popup = new MLPopup();
            var histogramSeetings = new DSOGen3.UserControls.UCHistogramSettings(graph);
            histogramSeetings.OnDoneClicked -= UcHistogram_OnDoneClicked;
            histogramSeetings.OnDoneClicked += UcHistogram_OnDoneClicked;
            // A new Markers control for this graph is made, and the graph's markers toggle
            // checked, only while markerPopup is closed. An open marker popup keeps its existing
            // control.
            if (!markerPopup.IsOpen)
            {
                markersControl = new DSOGen3.UserControls.Markers(graph);
                markersControl.Graph.GraphControls.btnMarkers.ToggleButtonIsChecked = true;
            }
            // Centred on the screen at 280x130 with 0.8 opacity, and themed right after it is
            // shown.
            popup.PopupAlignment = ML.PopupAlignment.MiddleInCenterOfScreen;
            popup.IsMovable = true;
            popup.IsPinnable = false;
            popup.ConsiderOffset = false;
            popup.PopupOpacity = 0.8;
            popup.PopupContent = histogramSeetings;
            popup.PopupProperties = new PopupProperties() { width = 280, height = 130 };
            MLPopupManager.getManager().ShowPopup(popup, graph, false, false);
            popup.ChangeVisual(App.Context.UserSettings.Theme);
        }

    }

}
