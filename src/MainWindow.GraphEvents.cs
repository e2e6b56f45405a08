/*
 * Handles the main window's graph events: it draws histogram polygons between the marker lines,
 * opens and closes the marker popup, reacts to drops and resizes on graph grids, clears graph
 * data, and drives single and continuous signal capture. Resize handlers and capture share
 * _captureLock, so a resize waits while a capture holds it, and the continuous loop waits on that
 * same lock for a pulse before fetching again. Capture stops through the shared CancellationToken
 * source and the IsSciGraphRendering flag, and PauseGraphs clears both before awaiting the
 * continuous task. Marker drags redraw the histogram, and closing the popup hides the polygons and
 * removes the markers.
 */
namespace DSOGen3
{
    using ML;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using DSOGen3.Sections;
    using DSOGen3.UserControls;
    using Syncfusion.UI.Xaml.TreeView;
    using Fenlato.DSO.DotNet.SystemFramework;
    using DragEventArgs = System.Windows.DragEventArgs;
    using MessageBox = System.Windows.MessageBox;
    using Point = System.Windows.Point;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using DSOGraphManager;
    using Logger = MLFrameWork.Logger;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ML.MLChromelessWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Rebuilds the histogram overlay from the marker rectangle. Polygons named "Polygon" are
        /// hidden first. If histograms are enabled, the histogram is then regenerated from the
        /// device signal and drawn as translucent red polygons whose baseline sits at the low
        /// marker.
        /// </summary>
        void UcHistogram_OnDoneClicked(Sections.Graph graph)
        {
            // With histograms off, the old polygons are only hidden and nothing is redrawn.
            if (!graph.HistogramEnabled)
            {
                graph.GraphManager.HideAnnotation("Polygon");
            }
            else
            {
                // Polygons from the previous call are hidden here, and the new ones are added at
                // the end of this branch.
                graph.GraphManager.HideAnnotation("Polygon");
                var bitTime = App.Context.DSODevice.ConfigurationData.BitTime;
                var x1 = double.NaN;
                var x2 = double.NaN;
                var y1 = double.NaN;
                var y2 = double.NaN;
                // Reads the marker coordinates into x1, x2, y1 and y2 through the ref arguments.
                graph.GraphManager.GetMarkersLocation(ref x1, ref x2, ref y1, ref y2);

                // Markers may lie in either order, so each pair is swapped into low-to-high order.
                // GenerateHistogram and the span math below expect x1 <= x2 and y1 <= y2.
                if (x1 > x2)
                {
                    var temp = x2;
                    x2 = x1;
                    x1 = temp;
                }

                if (y1 > y2)
                {
                    var temp = y2;
                    y2 = y1;
                    y1 = temp;
                }

                // This count is nonzero only for an x-histogram in Eye mode. It equals the marker
                // span in bit times multiplied by samplesPerBit and phaseShifterSlices, truncated
                // to int. For example, a span of 0.5 bit time with 64 samples per bit and 4 slices
                // gives 128.
                var rejectLessCount = (graph.IsXHistogram && (Mode)App.Context.UserSettings.Mode == Mode.Eye) ? (int)((x2 - x1) * App.Context.DSODevice.ConfigurationData.samplesPerBit * App.Context.DSODevice.ConfigurationData.phaseShifterSlices / bitTime) : 0;
                // The result pairs a position on the histogram axis (Key) with its hit count
                // (Value). It is stored on the graph before being drawn.
                graph.HistogramData = graph.DeviceSignal.GenerateHistogram(App.Context.UserSettings.Mode, graph.IsXHistogram, x1, x2, y1, y2, bitTime, rejectLessCount);

                // This is the bar baseline. For an x-histogram the bars grow along y starting at
                // y1; otherwise they grow along x starting at x1.
                var step = graph.IsXHistogram ? y1 : x1;
                var yStart = -1d;
                var yEnd = -1d;
                var xStart = -1d;
                var xEnd = -1d;
                (graph.GraphManager as SciGraph).GetMinMax(ref xStart, ref xEnd, ref yStart, ref yEnd);
                var xDiff = graph.IsXHistogram ? (yEnd - yStart) : (xEnd - xStart);

                // Half a pixel expressed in data units of the bar axis. For example, a range of 0
                // to 10 over 500 px gives 10 * 0.5 / 500 = 0.01.
                var marginX = xDiff * 0.5 / (graph.GraphManager as SciGraph).GetActualGraphWidth();
                // xDiff is reused from here on as the marker span on the bar axis, and it sets the
                // height scale of every bar.
                xDiff = graph.IsXHistogram ? (y2 - y1) : (x2 - x1);

                // The tallest bin, taken over all bins, normalises every bar height.
                var maxHits = graph.HistogramData.Select(s => s.Value).Max();

                // Only bins with hits are plotted.
                var graphData = graph.HistogramData.Where(v => v.Value != 0).ToList();

                var polyData = new List<KeyValuePair<List<double>, List<double>>>();

                // The outline opens on the baseline at the position of the first plotted bin.
                if (graphData.Count != 0)
                {
                    polyData.Add(new KeyValuePair<List<double>, List<double>>(new List<double>(), new List<double>()));
                    polyData.Last().Key.Add(graphData[0].Key);
                    polyData.Last().Value.Add(step);
                }

                for (int i = 0; i < graphData.Count; i++)
                {
                    if (graphData[i].Value != 0)
                    {

                        polyData.Last().Key.Add(graphData[i].Key);
                        // A bar reaches 75% of the marker span at the tallest bin. For example,
                        // span 2, count 50 and max 100 gives step + 2 * 50 / 100 * 0.75 = step +
                        // 0.75.
                        polyData.Last().Value.Add(step + xDiff * graphData[i].Value / maxHits * 0.75);
                    }

                    if ((graphData[i].Value != 0) && (i != graphData.Count - 1))
                    {
                        if (graphData[i + 1].Value == 0)
                        {
                            polyData.Last().Key.Add(graphData[i].Key);
                            polyData.Last().Value.Add(step);
                        }
                    }

                    if ((graphData[i].Value == 0) && (i != graphData.Count - 1))
                    {

                        if (graphData[i + 1].Value != 0)
                        {
                            polyData.Add(new KeyValuePair<List<double>, List<double>>(new List<double>(), new List<double>()));
                            polyData.Last().Key.Add(graphData[i + 1].Key);
                            polyData.Last().Value.Add(step);
                        }

                    }

                    // After the last bin, the outline drops back to the baseline and closes the
                    // shape.
                    if ((graphData[i].Value != 0) && (i == graphData.Count - 1))
                    {
                        polyData.Last().Key.Add(graphData[i].Key);
                        polyData.Last().Value.Add(step);
                    }
                }

                int j = 0;
                foreach (var poly in polyData)
                {
                    // Each polygon becomes annotation Polygon0, Polygon1 and so on, in red with
                    // alpha 128. For an x-histogram the keys go on the x axis and the scaled
                    // counts on y; otherwise the two are swapped.
                    graph.GraphManager.AddAnnotation("Polygon" + j++, AnnotationType.Polygon, Color.FromArgb(128, 255, 0, 0), true, graph.IsXHistogram ? poly.Key.ToArray() : poly.Value.ToArray(), graph.IsXHistogram ? poly.Value.ToArray() : poly.Key.ToArray(), 0);
                }
            }
        }

        /// <summary>
        /// Every drag over a graph grid reports no drop effect, whatever it carries.
        /// </summary>
        private void Grd_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Handles the Hand button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void G_OnHandButtonClick(object sender, bool value)
        {
        }

        /// <summary>
        /// Dropping a filter onto a graph grid selects that graph's filter template and opens the
        /// filter properties in Add mode for the dropped filter. Payloads of any other type are
        /// ignored.
        /// </summary>
        private void Grd_Drop(object sender, DragEventArgs e)
        {
            // The grid's first child is taken to be the Graph. Its ID is used as the filter
            // template ID below.
            var sci = ((sender as Grid).Children[0] as Sections.Graph);
            var dropData = e.Data.GetData("MLDragObject") as MLDragObject;

            if (dropData != null && dropData.DraggedDataType == MlDraggedDataType.Filter)
            {
                e.Effects = DragDropEffects.None;
                var treeView = MainController.FiltersTemplateTreeView.tvFiltersTemplates;
                // Selects the template matching this graph before the properties panel opens.
                treeView.SelectedItem = treeView.FindByFilterTemplateID(sci.ID);
                MainController.FiltersTemplateTreeView.OpenFilterProperties((Filter)dropData.DraggedData, FilterProperties.PropertiesOpenMode.Add);
            }
        }

        /// <summary>
        /// Resizes the hosted graph and refits it to the user's aspect ratio. This runs under
        /// _captureLock, so it waits while a capture holds that lock.
        /// </summary>
        private void Grd_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lock (_captureLock)
            {
                var sci = (sender as System.Windows.Controls.Grid).Children[0] as Sections.Graph;
                sci.SetSize(e.NewSize.Width, e.NewSize.Height);
                AutoScaleAllGraphs(sci);
            }
        }

        /// <summary>
        /// Visible range has been updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="axisName">Name of the axis.</param>
        /// <param name="min">The minimum.</param>
        /// <param name="max">The maximum.</param>
        public void VisibleRangeUpdated(object sender, string axisName, double min, double max)
        {
        }

        /// <summary>
        /// Refits a resized graph only when it holds a signal, and does so inside _captureLock.
        /// </summary>
        public void G_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lock (_captureLock)
            {
                var g = sender as Sections.Graph;
                if (g != null && g.DeviceSignal != null)
                {
                    Point minPoint, maxPoint;

                    // The corners follow screen orientation: minPoint pairs the smallest x with
                    // the largest y, and maxPoint pairs the largest x with the smallest y.
                    minPoint = new Point(g.DeviceSignal.xEyeDoubled.Min(f => f), g.DeviceSignal.yValues.Max(f => f));
                    maxPoint = new Point(g.DeviceSignal.xEyeDoubled.Max(f => f), g.DeviceSignal.yValues.Min(f => f));

                    // A stored zoom bound is a Point whose X is the upper limit and whose Y is the
                    // lower limit of one axis. Stored bounds replace the signal extents only when
                    // both axes of this graph have an entry.
                    if (_zoomBoundries.ContainsKey(g) && _zoomBoundries[g].ContainsKey(g.AxisXName) && _zoomBoundries[g].ContainsKey(g.AxisYName))
                    {
                        maxPoint = new Point(_zoomBoundries[g][g.AxisXName].X, _zoomBoundries[g][g.AxisYName].Y);
                        minPoint = new Point(_zoomBoundries[g][g.AxisXName].Y, _zoomBoundries[g][g.AxisYName].X);
                    }
                    AutoScaleAllGraphs(g);
                }
            }
        }

        #region Marker Events
        /// <summary>
        /// Redraws the histogram as markers move, but only while the histogram is on.
        /// </summary>
        void MarkersDragOver(Sections.Graph g)
        {
            if (g.HistogramEnabled)
                UcHistogram_OnDoneClicked(g);
        }
        /// <summary>
        /// Handles the Marker button click event.
        /// </summary>
        /// <param name="graph">The graph where the event occured.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        public void G_OnMarkerClick(Sections.Graph graph, EventArgs e)
        {
            // closePreviousMarker stays true when the click comes from the graph that already owns
            // the markers, so that click toggles them. It becomes false when the markers move over
            // from another graph.
            var closePreviousMarker = true;

            // The other graph loses its markers and its Markers button is unchecked before this
            // graph gets a control.
            if (markersControl != null && markersControl.Graph != graph)  // Marker belongs to another graph
            {
                closePreviousMarker = false;
                markersControl.Graph.GraphManager.RemoveMarkers();
                markersControl.Graph.GraphControls.btnMarkers.ToggleButtonIsChecked = false;
            }

            // A new Markers control replaces the previous one on every click.
            // MarkerPopup_PopupClosed reads markersControl, so it acts on the graph of the latest
            // click.
            markersControl = new Markers(graph);
            markersControl.G_MarkersDragOver += MarkersDragOver;
            markerPopup.IsMovable = true;
            markerPopup.IsPinnable = false;
            markerPopup.IsPinned = true;
            markerPopup.PopupOpacity = 0.9;
            markerPopup.PopupContent = markersControl;
            // Unsubscribing before subscribing keeps a single PopupClosed handler even though this
            // code runs on every click.
            markerPopup.PopupClosed -= MarkerPopup_PopupClosed;
            markerPopup.PopupClosed += MarkerPopup_PopupClosed;
            markerPopup.PopupProperties = new PopupProperties() { width = 200, height = 200 };


            // Markers open when the popup is closed or when they move from another graph.
            if (!markerPopup.IsOpen || !closePreviousMarker)
            {
                if (graph.DeviceSignal != null)
                {
                    MLPopupManager.getManager().ShowPopup(markerPopup, this, false, false);
                    markerPopup.ChangeVisual(App.Context.UserSettings.Theme);
                    // Adds markers with NaN positions, then reads back where they were placed.
                    graph.GraphManager.AddMarkers(0, double.NaN, double.NaN, double.NaN, double.NaN);

                    var x1 = double.NaN;
                    var x2 = double.NaN;
                    var y1 = double.NaN;
                    var y2 = double.NaN;

                    var success = graph.GraphManager.GetMarkersLocation(ref x1, ref x2, ref y1, ref y2);
                    if (success)
                    {
                        // Values are shown only after a successful read. X is rounded to 13
                        // decimals and y to 2, so for example y 1.23456 becomes 1.23.
                        markersControl.X1 = Math.Round(x1, 13);
                        markersControl.X2 = Math.Round(x2, 13);
                        markersControl.Y1 = Math.Round(y1, 2);
                        markersControl.Y2 = Math.Round(y2, 2);
                    }

                }
                else
                {
                    // Without a signal no markers are added. Instead, the button is unchecked with
                    // ForwardClickEvent off and a message is shown.
                    markersControl.Graph.GraphControls.btnMarkers.ForwardClickEvent = false;
                    markersControl.Graph.GraphControls.btnMarkers.ToggleButtonIsChecked = false;
                    MLMsgBox.Show("DSO", "No data available to apply markers", MessageBoxButton.OK);
                }
            }
            else
            {
                // Reaching this branch means the popup is open and the owning graph was clicked,
                // so the popup closes and the markers are removed.
                if (closePreviousMarker)
                {
                    markerPopup.Close();
                }

                graph.GraphManager.RemoveMarkers();
            }
        }

        /// <summary>
        /// When the popup closes, this turns off and hides the histogram of markersControl's graph
        /// and removes its markers. markersControl must already have been set by G_OnMarkerClick.
        /// </summary>
        void MarkerPopup_PopupClosed(object obj)
        {
            if (markersControl.Graph.HistogramEnabled)
            {
                markersControl.Graph.GraphManager.HideAnnotation("Polygon");
                markersControl.Graph.HistogramEnabled = false;
            }
            markersControl.Graph.GraphManager.RemoveMarkers();
        }
        #endregion

        /// <summary>
        /// Automatically scales all graphs.
        /// </summary>
        private void AutoScaleAllGraphs(Sections.Graph desiredGraph = null)
        {
            // With no graph given, every graph in GraphDictObj is fitted to the user's aspect
            // ratio; otherwise only the given graph is fitted.
            if (desiredGraph == null)
            {
                foreach (var graph in MainController.GraphDictObj.Values)
                {
                    FitGraphToAspectRatio(graph, App.Context.UserSettings.AspectRatio);
                }
            }
            else
            {
                FitGraphToAspectRatio(desiredGraph, App.Context.UserSettings.AspectRatio);
            }
        }

        /// <summary>
        /// Clear the graph data and adds default axes and grid lines.
        /// </summary>
        private void ClearAllGraphsData()
        {
            // Each graph is reset to an empty Signal setup on a light grey background,
            // color-graded or black-and-white as the user chose. Its signal and measurements are
            // then dropped.
            foreach (var graph in MainController.GraphDictObj.Values)
            {
                graph.GraphManager.SetupGraph("Signal", App.Context.UserSettings.IsColorGraded? DSOGraphManager.InitialGraphType.ColorGraded : DSOGraphManager.InitialGraphType.BlackAndWhite, Color.FromRgb(245, 245, 245));
                graph.DeviceSignal = null;
                graph.MeasurementsData.Clear();
                // The details of the selected measurements are emptied here as well, which the
                // single-graph version does not do.
                foreach (var measurement in graph.LstSelectedMeasurements)
                {
                    measurement.MeasurementDetail.Clear();
                }

                // ToList copies the matches first, so removing them does not alter the sequence
                // being enumerated.
                foreach (var measurement in App.Context.Measurements.DisplayedMeasurements.Where(s => s.ID == graph.ID).ToList())
                {
                    App.Context.Measurements.DisplayedMeasurements.Remove(measurement);
                }
            }
        }

        /// <summary>
        /// Clear the graph data and adds default axes and grid lines.
        /// </summary>
        /// <param name="graph">The graph.</param>
        private void ClearGraphData(Sections.Graph graph)
        {
            // The one-graph reset used by the clear button, leaving the details of
            // LstSelectedMeasurements untouched.
            graph.GraphManager.SetupGraph("Signal", App.Context.UserSettings.IsColorGraded ? DSOGraphManager.InitialGraphType.ColorGraded : DSOGraphManager.InitialGraphType.BlackAndWhite, Color.FromRgb(245, 245, 245));
            graph.DeviceSignal = null;
            graph.MeasurementsData.Clear();
            foreach (var measurement in App.Context.Measurements.DisplayedMeasurements.Where(s => s.ID == graph.ID).ToList())
            {
                App.Context.Measurements.DisplayedMeasurements.Remove(measurement);
            }
        }

        /// <summary>
        /// Clear-button handler that resets only the graph that raised it.
        /// </summary>
        public void Graph_OnClearGraph(Sections.Graph graph, EventArgs e)
        {
            ClearGraphData(graph);
        }

        /// <summary>
        /// Resets the zoom graph.
        /// </summary>
        /// <param name="graph">The graph.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public void G_OnResetZoomGraph(Sections.Graph graph, EventArgs e)
        {
            // Only a graph that holds a signal is reset. The four zeros are passed straight to
            // ResetVisibleRange.
            if (graph != null && graph.DeviceSignal != null)
                graph.GraphManager.ResetVisibleRange(0, 0, 0, 0);
        }

        #region Graph Events
        /// <summary>
        /// Called when [pause].
        /// </summary>
        private async void PauseGraphs()
        {
            try
            {
                // Cancelling ends the continuous loop's condition on its next check, and
                // IsSciGraphRendering is also cleared below on the UI thread.
                CancellationToken.Cancel();
                App.Context.Controls.IsContinuousCaptureProcessing = false;
                App.Context.Controls.IsCapturing = false;
                // Invoke returns only after the UI work has run, so the loop flag, loading panels
                // and play icon are reset before the task is awaited.
                Dispatcher.Invoke(() =>
                {
                    MainController.DevicePropertiesPanelObj.ConfigSettings.IsSciGraphRendering = false;
                    foreach (var graph in MainController.GraphDictObj.Values)
                    {
                        LoadingPanel.HideLoadingPanel(graph.MainGrid);
                    }
                    App.Context.Controls.PlayPauseImage = "/Images/Dark/PlayIconGray.png";
                }, System.Windows.Threading.DispatcherPriority.Background);

                if (continuousCaptureTask != null)
                {
                    // WhenAny waits for the task to end without rethrowing, so a task whose
                    // token was cancelled before it began running still reaches the steps below.
                    await Task.WhenAny(continuousCaptureTask);
                }
                // Once the task has ended, the status returns to Ready and vertical settings are
                // re-enabled. _cancel flips here, as it does when a continuous capture starts.
                App.Context.Controls.StatusBarCaptureStatus = CaptureStatus.Ready;
                _cancel = !_cancel;
                App.Context.Controls.IsVerticalSettingsEnabled = true;
            }
            catch (TaskCanceledException)
            {

            }
            // A full garbage collection and a finalizer wait follow every pause, including one
            // where a TaskCanceledException was caught.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Configs the settings on pause.
        /// </summary>
        private async Task ConfigSettings_OnPause()
        {
            // PauseGraphs is async void and is not awaited, so the engine's IsCapturing flag is
            // cleared while the pause may still be waiting on the capture task.
            PauseGraphs();
            App.Context.DSODevice.ProcessingEngine.IsCapturing = false;
        }


        /// <summary>
        /// Configs the settings on run.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private async Task ConfigSettings_OnRun()
        {

            // Continuous mode starts the background loop, and any other mode takes one capture.
            // The dirty flag is cleared only after the start returns.
            if (userSettingsData.CaptureMode == CaptureModes.Continuous)
            {
                await StartContinuousCapture();
            }
            else
            {
                await StartSingleCapture();
            }
            App.Context.IsLatestSignalDirty = false;
        }

        /// <summary>
        /// Fetches one signal and publishes it as LatestSignal. Beforehand it resets the error
        /// flag, waveform count and status, and undoes pending filter parameter changes. Errors are
        /// shown in a message box and are not rethrown.
        /// </summary>
        private void GetSignal()
        {
            try
            {
                App.Context.Controls.PhaseShifterErrorOccured = false;
                App.Context.Controls.NumberOfWaveforms = 0;
                App.Context.Controls.StatusBarCaptureStatus = CaptureStatus.Acquiring;

                // ToList snapshots the dirty list before ResetChanges runs, and the list is
                // emptied afterwards.
                foreach (var param in App.Context.DirtyFilterParamsList.ToList())
                {
                    param.ResetChanges();
                }
                App.Context.DirtyFilterParamsList.Clear();
                {
                    if (userSettingsData.CaptureMode == CaptureModes.Single)
                    {
                        var s = App.Context.DSODevice.ProcessingEngine.GetSingleSignal();
                        // In single mode, a phase-shifter capture is fetched but not stored in
                        // LatestSignal. Continuous mode always stores the signal.
                        if (!App.Context.DSODevice.ConfigurationData.UsePhaseShifter)
                        {
                            App.Context.LatestSignal = s;
                        }
                    }
                    else if (userSettingsData.CaptureMode == CaptureModes.Continuous)
                    {
                        App.Context.LatestSignal = App.Context.DSODevice.ProcessingEngine.GetSingleSignal();
                    }
                }
            }
            catch (Exception ex)
            {
                MLMsgBox.Show(ex.Message);
            }
        }
        
        /// <summary>
        /// Starts the single capture.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private async Task StartSingleCapture()
        {
            // Without a processing engine nothing happens, not even the loading panels.
            if (App.Context.DSODevice.ProcessingEngine == null)
            {
                return;
            }
            try
            {
                // Shows a loading panel over every graph on the UI thread before capturing.
                Dispatcher.Invoke(() =>
                {
                    ML.LoadingPanel.LoadingText = "";
                    ML.LoadingPanelProperties properties = new ML.LoadingPanelProperties();
                    properties.BitmapWidth = 130;
                    properties.BitmapHeight = 100;
                    properties.BackgroundOpacity = 0.5;
                    properties.BackgroundBrush = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF393735"));
                    properties.TextBrush = App.Context.UserSettings.Theme == ML.MLThemes.Themes.Light ? Brushes.Black : Brushes.White;
                    properties.TextSize = 20;
                    foreach (var g in MainController.GraphDictObj.Values)
                    {
                        ML.LoadingPanel.ShowLoadingPanel(g.MainGrid, properties);
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);

                var accumulate = App.Context.DSODevice.ConfigurationData.Accumulate;
                var phaseshifter = App.Context.DSODevice.ConfigurationData.UsePhaseShifter;

                lock (_captureLock)
                {
                    // A run while a phase-shifter capture is flagged acts as a stop. It resets the
                    // flags and status, cancels the token, hides the panels, and fetches nothing.
                    if (App.Context.Controls.IsPhaseShifterProcessing)
                    {
                        App.Context.Controls.IsVerticalSettingsEnabled = true;
                        App.Context.Controls.IsPhaseShifterProcessing = false;
                        App.Context.Controls.StatusBarCaptureStatus = CaptureStatus.Stopped;
                        CancellationToken.Cancel();
                        foreach (var g in MainController.GraphDictObj.Values)
                        {
                            LoadingPanel.HideLoadingPanel(g.MainGrid);
                        }
                        return;
                    }

                App.Context.Controls.IsVerticalSettingsEnabled = false;
                // Flags a capture in progress and disables vertical settings until a later stop or
                // pause re-enables them.
                App.Context.Controls.IsPhaseShifterProcessing = true;
                    CancellationToken = new CancellationTokenSource();
                    // GetSignal runs while _captureLock is held, so resize handlers that take the same
                    // lock wait until the capture returns.
                    GetSignal();
                // The stop icon is set only after the signal has been fetched.
                Dispatcher.Invoke(() =>
                    {
                        App.Context.Controls.PlayPauseImage = "/Images/Dark/StopIcon.png";
                });
            }
            }
            catch (Exception ex)
            {
                // Failures are logged with the device's IP address, and the finally block forces a
                // garbage collection in every case.
                Logger.Log(ex, App.Context.DSODevice.IpAddress);
            }
            finally
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Closes the marker popup if it is open, then disconnects the device. Any error is logged
        /// and not rethrown.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void StopProcessingEngine()
        {
            try
            {
                if (markerPopup.IsOpen)
                {
                    markerPopup.Close();
                }
                App.Context.DSODevice.Disconnect();
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }

        /// <summary>
        /// Continuous capture method
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private async Task StartContinuousCapture()
        {
            // A fresh token source replaces the shared one at each start, and both the loop and
            // PauseGraphs use this new instance.
            CancellationToken = new CancellationTokenSource();
            List<Task> tlst = new List<Task>();
            List<Sections.Graph> lstg = new List<Sections.Graph>();
            // _cancel alternates, flipping here at each start and again in PauseGraphs.
            _cancel = !_cancel;
            App.Context.Controls.IsVerticalSettingsEnabled = false;
            App.Context.Controls.IsContinuousCaptureProcessing = true;
            // The loop runs on a thread-pool task. It continues while IsSciGraphRendering is set
            // and no cancellation has been requested.
            continuousCaptureTask = new Task(() =>
            {
                tlst.Clear();
                lstg.Clear();
                while (MainController.DevicePropertiesPanelObj.ConfigSettings.IsSciGraphRendering && !CancellationToken.IsCancellationRequested)
                {
                    if (CancellationToken.IsCancellationRequested)
                        break;
                    // The stop icon is set on the UI thread on every pass.
                    Dispatcher.Invoke(() =>
                    {
                        App.Context.Controls.PlayPauseImage = "/Images/Dark/StopIcon.png";
                    });

                    // Fetches one signal before waiting for the next pulse.
                    GetSignal();
                    lock (_captureLock)
                    {
                        // Each pass blocks here until another thread pulses _captureLock, so the loop
                        // fetches one signal per pulse. Because the wait holds no token,
                        // cancelling alone does not wake it.
                        Monitor.Wait(_captureLock);
                    }
                }
            }, CancellationToken.Token);
            continuousCaptureTask.Start();

            // The loop's errors are logged once the task has ended with a fault.
            _ = continuousCaptureTask.ContinueWith(t =>
            {
                // t.Exception is set here because this continuation runs only for a faulted task.
                // Each inner exception is logged separately.
                foreach (var ex in t.Exception.InnerExceptions)
                {
                    Logger.Log(ex);
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        #endregion
    }
}
