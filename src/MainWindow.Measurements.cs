/*
 * Handles the measurement side of the main window: it groups and re-expands the footer measurement
 * grid, runs measurements off the UI thread, drops measurements when their grid rows go away,
 * accepts dragged measurement buttons, and switches every graph's axes between S21 and jitter
 * modes. Requests flow from GenerateMeasurements into ApplyMeasurement, which hands the work to
 * Measurements.Apply through Task.Run. The FiltersTemplate overload serialises those calls on the
 * shared static _captureLock. App.Context.SelectedMeasurements (per-signal entries keyed by
 * measurement) and MeasurementsModel.SelectedMeasurements (the toggle controls) are kept in step
 * by the removal handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Fenlato.DSO.DotNet.SystemFramework;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Threading;
using DSOGen3.Sections;
using ML;
using Syncfusion.SfSkinManager;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.TreeView;
using Syncfusion.UI.Xaml.TreeView.Engine;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using Fenlato.UIUtilities.Chart;
using System.Runtime.InteropServices.ComTypes;
using System.Data;
using System.Windows.Threading;
using System.Numerics;
using DSOGen3.Factory;
using Stack = System.Collections.Generic.Stack<object>;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Orders double/int pairs by Key alone, so pairs with equal keys compare as 0 whatever
        /// their Value is: (1.5, 7) against (1.5, 2) gives 0, and (1.0, 9) against (2.0, 0) gives
        /// -1.
        /// </summary>
        public class Comparer : IComparer<KeyValuePair<double, int>>
        {
            public int Compare(KeyValuePair<double, int> x, KeyValuePair<double, int> y)
            {
                return x.Key.CompareTo(y.Key);
            }
        }


        #region Attributes

        /// <summary>
        /// This is a static monitor shared by all instances. It serialises the Measurements.Apply
        /// calls made through the FiltersTemplate overload, and GenerateMeasurements pulses it.
        /// </summary>
        private static readonly object _captureLock = new object();
        /// <summary>
        /// Static, so one counter is shared by every window instance; it starts at 0.
        /// </summary>
        public static int s21PolygonCount = 0;
        
        #endregion

        #region Event Handlers

        /// <summary>
        /// Toggles grouping of the footer grid. When the grid is ungrouped or grouped first by
        /// SignalName, it regroups by MeasurementName and then SignalName and marks the
        /// measurement-group button as the selected one. Any other grouping is cleared entirely.
        /// </summary>
        private void FooterPanelObj_OnClickGroupMeas(object myObject, RoutedEventArgs myArgs)
        {
            // The || short-circuits, so index 0 is only read when at least one group description
            // exists.
            if (MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Count == 0 || MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions[0].ColumnName == "SignalName")
            {
                // BeginInit/EndInit batch the description changes so the view regroups once at
                // EndInit; the Groups loop below runs after EndInit, so it sees the new grouping.
                MainController.FooterPanelObj.measurementsGrid.View.BeginInit(true);
                MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Clear();
                MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Add(new Syncfusion.UI.Xaml.Grid.GroupColumnDescription() { ColumnName = "MeasurementName" });
                MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Add(new Syncfusion.UI.Xaml.Grid.GroupColumnDescription() { ColumnName = "SignalName" });
                MainController.FooterPanelObj.measurementsGrid.HeaderRowHeight = 25;
                MainController.FooterPanelObj.measurementsGrid.View.EndInit();
                MainController.FooterPanelObj.btnSigFiGrp.Selected = false;
                MainController.FooterPanelObj.btnMeaGrp.Selected = true;
                // Collapsing everything and then expanding level 1 leaves the measurement groups
                // open and their signal sub-groups closed.
                MainController.FooterPanelObj.measurementsGrid.CollapseAllGroup();
                MainController.FooterPanelObj.measurementsGrid.ExpandGroupsAtLevel(1);
                // The set is rebuilt from scratch so that it holds exactly the current top-level
                // keys, which ExpandGridGroups later reads back.
                MainController.FooterPanelObj.ExpandedGroups.Clear();
                foreach (Syncfusion.Data.Group item in MainController.FooterPanelObj.measurementsGrid.View.Groups)
                {
                    MainController.FooterPanelObj.ExpandedGroups.Add(item.Key.ToString());
                }
            }
            else
            {
                MainController.FooterPanelObj.measurementsGrid.View.BeginInit(true);
                MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Clear();
                MainController.FooterPanelObj.measurementsGrid.HeaderRowHeight = 25;
                MainController.FooterPanelObj.btnMeaGrp.Selected = false;
                MainController.FooterPanelObj.measurementsGrid.View.EndInit();
            }
        }

        /// <summary>
        /// Restores expansion from ExpandedGroups. A top-level group is opened when its key is in
        /// the set, and a sub-group when the parent key joined to its own key is: parent "Rise"
        /// with sub-group "Ch1" looks up "RiseCh1". Groups not found are collapsed. When the view
        /// has no groups, nothing is done.
        /// </summary>
        private void ExpandGridGroups()
        {
            if (MainController.FooterPanelObj.measurementsGrid.View.Groups != null)
            {
                MainController.FooterPanelObj.measurementsGrid.View.BeginInit(true);

                foreach (Syncfusion.Data.Group item in MainController.FooterPanelObj.measurementsGrid.View.Groups)
                {
                    item.IsExpanded = MainController.FooterPanelObj.ExpandedGroups.Contains(item.Key);

                    foreach (Syncfusion.Data.Group subItem in item.Groups)
                    {
                        subItem.IsExpanded = MainController.FooterPanelObj.ExpandedGroups.Contains(item.Key.ToString() + subItem.Key.ToString());
                    }
                }

                MainController.FooterPanelObj.measurementsGrid.View.EndInit();
            }
        }

        /// <summary>
        /// With no measurements it returns an empty dictionary and never touches the device.
        /// Otherwise it looks up the channel's filter template with the graph's ID, sets
        /// config.isFFE when that filter is FFE (this method only ever sets the flag, never clears
        /// it), and measures the graph's DeviceSignal.
        /// </summary>
        private async Task<Dictionary<MeasurementItemUI, MeasurementResult>> ApplyMeasurement(
            Sections.Graph g, MeasurementItemUI[] measurements, Modes mode, DeviceConfiguration config, Signal signal, int channel, MaskConfig mask)
        {
            if (measurements.Length > 0)
            {
                if (App.Context.DSODevice.ProcessingEngine.FiltersTemplates[channel].FindById(g.ID).FilterType == Filter.FFE)
                {
                    config.isFFE = true;
                }
                // Apply runs on the thread pool so the UI stays responsive. After the await, the
                // caller resumes on its captured context, which is the dispatcher when the call
                // comes from the UI thread.
                return await Task.Run(() => Fenlato.DSO.DotNet.SystemFramework.Measurements.Apply(measurements, mode, config, g.DeviceSignal, channel, mask));
            }
            else
                return new Dictionary<MeasurementItemUI, MeasurementResult>();
        }

        /// <summary>
        /// Same empty-input shortcut and FFE flag as the Graph overload, but the filter type comes
        /// from the template passed in, and the given signalData is measured.
        /// </summary>
        private async Task<Dictionary<MeasurementItemUI, MeasurementResult>> ApplyMeasurement(FiltersTemplate filterTemplate,
            MeasurementItemUI[] measurements, Modes mode, DeviceConfiguration config, SignalData signalData, int channel, MaskConfig mask)
        {
            try
            {
                if (measurements.Length > 0)
                {
                    if (filterTemplate.FilterType == Filter.FFE)
                    {
                        config.isFFE = true;
                    }
                    return await Task.Run(() =>
                    {
                        // The lock is taken inside Task.Run, so only a worker thread ever waits
                        // for it, never the UI thread. It is held for the whole Apply call, so at
                        // most one Apply through this overload runs at a time across all windows.
                        lock (_captureLock)
                        {
                            return Fenlato.DSO.DotNet.SystemFramework.Measurements.Apply(measurements, mode,
                                config, signalData, channel, mask);
                        }
                    });
                }
                else
                    return new Dictionary<MeasurementItemUI, MeasurementResult>();
            }
            catch (MeasurementCalculationFailed ex)
            {
                throw ex;
            }
            catch (PatternLockFailed ex)
            {
                throw ex;
            }
        }

        private static readonly SemaphoreLocker _locker = new SemaphoreLocker();

        /// <summary>
        /// Runs when a measurement row is removed from the footer. If no displayed row still
        /// matches both the measurement kind and the template ID, it finds the selected entry whose
        /// template has that ID, removes its line annotation from the graph if one exists, and
        /// drops that entry; the break limits this to one entry. If no displayed row of that kind
        /// remains at all, the toggle is unchecked and the measurement leaves both selection
        /// collections.
        /// </summary>
        private void FooterPanelObj_OnMeasurementRemoved(object sender, MeasurementDetailModel mesInfo)
        {
            if (App.Context.Measurements.DisplayedMeasurements.Where(m => m.MeasurementEnum == mesInfo.MeasurementEnum && m.ID == mesInfo.ID).FirstOrDefault() == null)
            {
                // ToList copies the entries so that Remove inside the loop does not break the
                // enumeration.
                foreach (var measurement in App.Context.SelectedMeasurements[mesInfo.MeasurementEnum].ToList())
                {
                    FiltersTemplate ft = MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(measurement.SignalId).Content as FiltersTemplate;
                    if (ft.Id == mesInfo.ID)
                    {
                        // When no key matches, FirstOrDefault on the dictionary gives a default
                        // pair, so g is checked before the annotation is removed.
                        var g = MainController.GraphDictObj.Where(pair => pair.Key == ft.Id).FirstOrDefault().Value;
                        if (g != null)
                        {
                            LineMeasurementFactory.Remove(mesInfo.MeasurementEnum.ToString(), g, true);
                        }
                        App.Context.SelectedMeasurements[mesInfo.MeasurementEnum].Remove(measurement);
                        break;
                    }
                }
            }
            // This second check is independent of the first, so the toggle is only released once
            // every row of this measurement kind, for any template, is gone.
            if (App.Context.Measurements.DisplayedMeasurements.Where(m => m.MeasurementEnum == mesInfo.MeasurementEnum).FirstOrDefault() == null)
            {
                var measure = MeasurementsModel.SelectedMeasurements.Where(m => m.MeasurementEnum.Value == mesInfo.MeasurementEnum).FirstOrDefault();
                if (measure != null)
                {
                    measure.tbtn.ToggleButtonIsChecked = false;
                    MeasurementsModel.SelectedMeasurements.Remove(measure);
                    App.Context.SelectedMeasurements.Remove(mesInfo.MeasurementEnum);
                }
            }
        }

        /// <summary>
        /// Refuses a drop while nothing or a signal is being dragged over the footer; for any other
        /// drag type the existing effect is left as it is.
        /// </summary>
        private void FooterPanelObj_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetData("MLDragObject") is MLDragObject dragObject)
            {
                if (dragObject.DraggedDataType == MlDraggedDataType.None || dragObject.DraggedDataType == MlDraggedDataType.Signal)
                {
                    e.Effects = DragDropEffects.None;
                }
            }
        }

        /// <summary>
        /// Only measurement buttons are accepted. A button whose content equals the name of an
        /// already displayed measurement shows a message and stays unselected; otherwise the button
        /// is marked selected.
        /// </summary>
        private void FooterPanelObj_Drop(object sender, DragEventArgs e)
        {
            MLButton draggedMlButton = null;
            if (e.Data.GetData("MLDragObject") is MLDragObject dragObject)
            {
                if (dragObject.DraggedDataType != MlDraggedDataType.Measurement)
                {
                    e.Effects = DragDropEffects.None;
                }
                else
                {
                    draggedMlButton = dragObject.DraggedData as MLButton;
                }
            }

            if (draggedMlButton != null)
            {
                foreach (MeasurementDetailModel measurement in App.Context.Measurements.DisplayedMeasurements)
                {
                    if (measurement.MeasurementName.Equals(draggedMlButton.ButtonContent))
                    {
                        MLMsgBox.Show("DSO",string.Format("Filter : {0} Already Added ", draggedMlButton.ButtonContent), MessageBoxButton.OK);
                        return;
                    }
                }

                draggedMlButton.Selected = true;
            }
        }

        private void btn_apply_Click(object sender, RoutedEventArgs e)
        {
            // Cached measurement data is cleared on every graph before the edited parameters are
            // applied and the filters are prepared again; visible ranges are reset only after
            // that.
            foreach (Sections.Graph g in MainController.GraphDictObj.Values)
            {
                g.MeasurementsData.Clear();
            }

            (MainController.PropertyGridObj.PropertyInfoGrid.SelectedObject as BaseFilterParams).ApplyChanges();
            MainController.FiltersTemplateTreeView.PrepareFilters();

            foreach (Sections.Graph g in MainController.GraphDictObj.Values)
            {
                g.GraphManager.ResetVisibleRange();
            }
        }

        /// <summary>
        /// Discards the pending edits on the filter parameters shown in the property grid.
        /// </summary>
        private void btn_reset_Click(object sender, RoutedEventArgs e)
        {
            (MainController.PropertyGridObj.PropertyInfoGrid.SelectedObject as BaseFilterParams).ResetChanges();
        }

        /// <summary>
        /// Toggles the temperature popup. Setting Height to NaN after showing it sets WPF Auto
        /// height, so the popup sizes to its content.
        /// </summary>
        private void StatusBarTemperature_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (tempPopup.IsOpen)
            {
                tempPopup.Close();
            }
            else
            {
                MLPopupManager.getManager().ShowPopup(tempPopup, this, false);
                tempPopup.Height = double.NaN;
            }
        }

        /// <summary>
        /// First marks every per-signal entry as needing an update. Then, for each selected control
        /// whose mode equals the current user mode and that has entries, it re-measures each
        /// entry's template one after another, because each call is awaited. The flag is cleared
        /// after each one. Entries under controls of other modes stay flagged.
        /// </summary>
        private async Task GenerateMeasurements()
        {
            foreach (List<SignalMeasurement> items in App.Context.SelectedMeasurements.Values)
            {
                foreach (SignalMeasurement item in items)
                {
                    item.ValuesNeedUpdate = true;
                }
            }
            // The snapshot lets the control list change during the awaits without invalidating
            // this enumeration.
            foreach (UCMeasurement ucm in MeasurementsModel.SelectedMeasurements.ToList())
            {
                if (App.Context.SelectedMeasurements.ContainsKey((MeasurementItemUI)ucm.MeasurementEnum)
                    && ucm.SelectedMode == App.Context.UserSettings.Mode)
                {
                    foreach (SignalMeasurement sm in App.Context.SelectedMeasurements[(MeasurementItemUI)ucm.MeasurementEnum].ToList())
                    {
                        FiltersTemplate ft = MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(sm.SignalId).Content as FiltersTemplate;
                        // Each await returns to the calling context before the next template is
                        // measured, so two measurements from this loop never overlap.
                        await ApplyMeasurement(ft, (MeasurementItemUI)ucm.MeasurementEnum, true);
                        sm.ValuesNeedUpdate = false;
                    }
                }
            }

            lock (_captureLock)
            {
                // Monitor.Pulse must be called while holding the lock on _captureLock, or it throws
                // SynchronizationLockException. It wakes one thread waiting on _captureLock, and only
                // after every matching measurement has been re-measured.
                Monitor.Pulse(_captureLock);
            }

        }
        #endregion

        #region Helpers
        /// <summary>
        /// Shows the error first and disconnects afterwards; DisconnectOnProbeFailures below does
        /// the same two steps in the opposite order.
        /// </summary>
        private void DisconnectOnConnectionDown()
        {
            MLMsgBox.Show("Connection Failure", "Connection is down!", MessageBoxType.Error);
            Disconnect();
        }

        private void DisconnectOnProbeFailures()
        {
            Disconnect();
            MLMsgBox.Show("Too many failures while probing device. Disconnected");
        }

        /// <summary>
        /// In S21 mode, each graph hides annotations of selected measurements that belong to other
        /// modes, recomputes S-parameters for its signal, switches the axes to GHz and dB, and
        /// redraws. In Jit mode, each graph computes Rj and Pj, uses a time label provider on X,
        /// and shows μW on Y for an optical channel or mV otherwise. Any other mode changes
        /// nothing.
        /// </summary>
        private void UpdateModeGraphs()
        {
            if (App.Context.UserSettings.Mode == Modes.S21)
            {
                foreach (Sections.Graph g in MainController.GraphDictObj.Values)
                {
                    foreach (UCMeasurement measurement in MeasurementsModel.SelectedMeasurements)
                    {
                        if (measurement.SelectedMode != Modes.S21)
                        {
                            g.GraphManager.HideAnnotation(measurement.MeasurementEnum.ToString(), true);
                        }
                    }

                    FiltersTemplate template = (MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode)?.Content as FiltersTemplate;
                    // Starts empty; CalculateSParam can write a message into it through ref. A
                    // non-empty value is shown after the redraw, once for each graph that reports
                    // one.
                    string error = "";

                    App.Context.DSODevice.ConfigurationData.CalculateSParam(g.DeviceSignal, ref error);
                    g.GraphManager.SetXUnitLabel("GHz");
                    g.GraphManager.SetXUnitLabelProvider(null);
                    g.GraphManager.SetXShowUnit(true);
                    g.GraphManager.SetYUnitLabel("dB");
                    g.GraphManager.SetYUnitLabelProvider(null);
                    g.GraphManager.SetYShowUnit(true);
                    g.ChangeXUnit("GHz");
                    g.ChangeYUnit("db");
                    g.GraphManager.UpdateAxis();
                    RenderSciChart(g);

                    if (error != "")
                    {
                        MLMsgBox.Show("DSO", error, MessageBoxButton.OK);
                    }
                }
            }
            else if (App.Context.UserSettings.Mode == Modes.Jit)
            {
                foreach (Sections.Graph g in MainController.GraphDictObj.Values)
                {
                    foreach (UCMeasurement measurement in MeasurementsModel.SelectedMeasurements)
                    {
                        if (measurement.SelectedMode != Modes.Jit)
                        {
                            g.GraphManager.HideAnnotation(measurement.MeasurementEnum.ToString(), true);
                        }
                    }

                    // Rj and Pj are computed before the axes are set and the chart is rendered, so
                    // the redraw uses the new values.
                    App.Context.DSODevice.ProcessingEngine.CalculateRjAndPj(g.DeviceSignal);
                    g.GraphManager.SetXUnitLabelProvider(new DSOGraphManager.TimeLabelProvider());
                    g.GraphManager.SetXShowUnit(false);
                    g.GraphManager.SetYUnitLabel(App.Context.DSODevice.ConfigurationData.IsOptical[g.ChannelIndex] ? "μW" : "mV");
                    g.GraphManager.SetYUnitLabelProvider(null);
                    g.GraphManager.SetYShowUnit(true);
                    g.ChangeXUnit(" ps");
                    g.ChangeYUnit(" " + (App.Context.DSODevice.ConfigurationData.IsOptical[g.ChannelIndex] ? "μW" : "mV"));
                    g.GraphManager.UpdateAxis();
                    RenderSciChart(g);
                }
            }
        }
        #endregion

        /// <summary>
        /// Removes the loading overlay from every graph's main grid and resets the play/pause
        /// button to its gray play icon.
        /// </summary>
        private void ResetCaptureDisplay()
        {
            foreach (var g in MainController.GraphDictObj.Values)
            {
                LoadingPanel.HideLoadingPanel(g.MainGrid);
            }
            App.Context.Controls.PlayPauseImage = "/Images/Dark/PlayIconGray.png";
        }

        /// <summary>
        /// Shows the main overlay with empty text, a 130 by 100 bitmap and a dark background at 0.1
        /// opacity. The text is black under the Slate Gray theme and white under any other theme.
        /// </summary>
        private void ShowMainLoadingPanel()
        {
            LoadingPanel.LoadingText = "";
            LoadingPanelProperties loadingPanelProps = new LoadingPanelProperties();

            loadingPanelProps.BitmapWidth = 130;
            loadingPanelProps.BitmapHeight = 100;
            loadingPanelProps.BackgroundOpacity = 0.1;
            loadingPanelProps.BackgroundBrush =(Brush)(new BrushConverter().ConvertFromString("#FF393735"));
            loadingPanelProps.TextBrush = App.Context.UserSettings.Theme == MLThemes.Themes.Slate_Gray_Theme ? Brushes.Black : Brushes.White;
            loadingPanelProps.TextSize = 20;
            LoadingPanel.ShowLoadingPanel(this.MainContext, loadingPanelProps);
        }

        private void HideMainLoadingPanel()
        {
            // This hides the overlay that ShowMainLoadingPanel shows on MainContext.
            LoadingPanel.HideLoadingPanel(this.MainContext);
        }
    }
}
