/*
 * Draws a device signal's graph in the current mode and keeps the chart, filter tree and
 * measurement panels in step when a filter's colour changes or a filter is removed. RenderSciChart
 * turns the signal's eye, pattern, S21 or jitter data into plot points and shows only the series
 * whose name matches the graph, graph type and mode. For jitter it draws filled polygons instead
 * of a curve. The polygon count is held in s21PolygonCount, which the next render uses to hide the
 * old polygons and the colour handler uses to recolour them, so a jitter render must come first.
 * Removing a filter clears its graphs and measurements from the leaves of its subtree upward, and
 * the footer handler switches the measurement grid between grouping by signal and measurement or
 * no grouping.
 */
using Microsoft.Win32;
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.TreeView.Engine;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// When both xPoints and yPoints are given they are plotted as they are; if either is null
        /// the points come from graph.DeviceSignal according to the current mode. Nothing is drawn
        /// when the chosen arrays end up empty. resetZoom fits the visible range to the min and max
        /// of the plotted points.
        /// </summary>
        private void RenderSciChart(DSOGen3.Sections.Graph graph, double[] xPoints = null, double[] yPoints = null, bool resetZoom = false)
        {

            DSOGraphManager.InitialGraphType initialGraphType;
            double[] xvalues = new double[] { };
            double[] yvalues = new double[] { };
            double[,] heatMap = graph.DeviceSignal.heatMap;
            List<KeyValuePair<List<double>, List<double>>> jitterPointsPolygons = new List<KeyValuePair<List<double>, List<double>>>();
            if (xPoints == null || yPoints == null)
            {

                // Only the four listed modes load data; any other mode leaves both arrays empty,
                // so the method returns before drawing.
                switch (App.Context.UserSettings.Mode)
                {
                    case Modes.Eye:
                        xvalues = graph.DeviceSignal.xEyeDoubled;
                        yvalues = graph.DeviceSignal.yValuesDoubled;
                        // The smoothed eye arrays replace the raw ones only when both are non-null
                        // and non-empty; if either is missing the raw doubled arrays stay.
                        if (graph.DeviceSignal.xEyeDoubledSmoothed != null && graph.DeviceSignal.yValuesDoubledSmoothed != null
                            && graph.DeviceSignal.xEyeDoubledSmoothed.Length > 0 && graph.DeviceSignal.yValuesDoubledSmoothed.Length > 0)
                        {
                            xvalues = graph.DeviceSignal.xEyeDoubledSmoothed;
                            yvalues = graph.DeviceSignal.yValuesDoubledSmoothed;
                        }
                        break;
                    case Modes.Pat:
                        xvalues = graph.DeviceSignal.xPattern;
                        yvalues = graph.DeviceSignal.yValues;
                        break;
                    case Modes.S21:
                        // Frequency keys are divided by 1e9 and magnitudes turned into decibels
                        // with 20 log10, so a magnitude of 0.1 plots as -20.
                        xvalues = graph.DeviceSignal.s21Data.Keys.Select(k => k / 1e9).ToArray();
                        yvalues = graph.DeviceSignal.s21Data.Values.Select(v => 20 * Math.Log10(v.Magnitude)).ToArray();
                        int startPlotIndex = 0;
                        // Points are dropped up to the first index, from 1 on, whose x rounded to
                        // four places exceeds LineRate / PatternLength rounded the same way. E.g.
                        // with that limit at 0.5 and x = 0.1, 0.3, 0.6, the loop stops at j = 2
                        // and the first two points are skipped. Index 0 is never tested, and if no
                        // point exceeds the limit nothing is skipped.
                        var s21freqMin = Math.Round((App.Context.DSODevice.ConfigurationData.LineRate / App.Context.DSODevice.ConfigurationData.PatternLength), 4);
                        for (int j = 1; j < xvalues.Length; j++)
                        {
                            if (Math.Round(xvalues[j], 4) > s21freqMin)
                            {
                                startPlotIndex = j;
                                break;
                            }
                        }
                        xvalues = xvalues.Skip(startPlotIndex).ToArray();
                        yvalues = yvalues.Skip(startPlotIndex).ToArray();

                        break;
                    case Modes.Jit:
                        var points = graph.DeviceSignal.jitterData;
                        // DefaultIfEmpty(0) keeps Max from throwing on empty jitter data; maxCount
                        // then stays 0.
                        double maxCount = points.Select(h => h.Value).DefaultIfEmpty(0).Max();
                        xvalues = points.Keys.ToArray();
                        // Counts are scaled to a percentage of the tallest bin, e.g. 50 with a
                        // maximum of 200 gives 25; with no count above zero every value is 0.
                        yvalues = points.Select(v => maxCount == 0 ? 0 : v.Value * 100d / maxCount).ToArray();
                        // Each polygon is a pair of lists, x in Key and y in Value, that starts
                        // and ends on the zero baseline. The first polygon is opened at the first
                        // x with y 0 before the scan.
                        if (xvalues.Length != 0)
                        {
                            jitterPointsPolygons.Add(new KeyValuePair<List<double>, List<double>>(new List<double>(), new List<double>()));
                            jitterPointsPolygons.Last().Key.Add(xvalues.First());
                            jitterPointsPolygons.Last().Value.Add(0);
                        }
                        // The scan walks the bins once. A non-zero bin adds its point to the open
                        // polygon. A non-zero bin followed by a zero repeats its point and drops
                        // to (next x, 0). A zero bin followed by a non-zero one opens a new
                        // polygon at (this x, 0). A non-zero last bin closes at (its x, 0). E.g. x
                        // = 1 to 5 with y = 0, 50, 100, 0, 0 gives a first polygon holding only
                        // (1, 0) and a second of (1,0), (2,50), (3,100), (3,100), (4,0).
                        for (int i = 0; i < yvalues.Length; i++)
                        {
                            if (yvalues[i] != 0)
                            {
                                jitterPointsPolygons.Last().Key.Add(xvalues[i]);
                                jitterPointsPolygons.Last().Value.Add(yvalues[i]);
                            }
                            if (yvalues[i] != 0 && i != yvalues.Length - 1 && yvalues[i + 1] == 0)
                            {
                                jitterPointsPolygons.Last().Key.Add(xvalues[i]);
                                jitterPointsPolygons.Last().Value.Add(yvalues[i]);
                                jitterPointsPolygons.Last().Key.Add(xvalues[i + 1]);
                                jitterPointsPolygons.Last().Value.Add(0);
                            }
                            if (yvalues[i] == 0 && i != yvalues.Length - 1 && yvalues[i + 1] != 0)
                            {
                                jitterPointsPolygons.Add(new KeyValuePair<List<double>, List<double>>(new List<double>(), new List<double>()));
                                jitterPointsPolygons.Last().Key.Add(xvalues[i]);
                                jitterPointsPolygons.Last().Value.Add(0);
                            }
                            if (yvalues[i] != 0 && i == yvalues.Length - 1)
                            {
                                jitterPointsPolygons.Last().Key.Add(xvalues[i]);
                                jitterPointsPolygons.Last().Value.Add(0);
                            }
                            
                        }
                        
                        break;
                }
            }
            else
            {
                // Caller-supplied points bypass the mode switch, so no polygons are built for
                // them; in jitter mode the old polygons are then hidden and none are added.
                xvalues = xPoints;
                yvalues = yPoints;
            }

            // Pattern maps to NRZPAM4, S21 to S21 and jitter to Jitter; any other mode, such as
            // eye, uses ColorGradedEye when colour grading is on and NRZPAM4 otherwise.
            initialGraphType = App.Context.UserSettings.Mode == Modes.Pat ? DSOGraphManager.InitialGraphType.NRZPAM4 :
               App.Context.UserSettings.Mode == Modes.S21 ? DSOGraphManager.InitialGraphType.S21 :
               App.Context.UserSettings.Mode == Modes.Jit ? DSOGraphManager.InitialGraphType.Jitter :
               App.Context.UserSettings.IsColorGraded ? DSOGraphManager.InitialGraphType.ColorGradedEye : DSOGraphManager.InitialGraphType.NRZPAM4;

            if (xvalues.Length == 0 || yvalues.Length == 0) return;

            // Exceptions from the graph manager are logged, not passed on to callers.
            try
            {
                // The series key is graph name + graph type + mode, e.g. a graph named "G1" in eye
                // mode without grading gives "G1NRZPAM4Eye". It is made visible first, and the
                // loop below skips this exact pair, so it stays shown while every other type and
                // mode pair is hidden.
                graph.GraphManager.SetSeriesVisibility(graph.Name + initialGraphType.ToString() + App.Context.UserSettings.Mode.ToString(), true);

                // Hides the jitter polygons counted by the last jitter render.
                for (int i = 0; i < s21PolygonCount; i++)
                {
                    graph.GraphManager.SetSeriesVisibility(graph.Name + DSOGraphManager.InitialGraphType.Jitter.ToString() + Modes.Jit.ToString() + i.ToString(), false);
                }

                foreach (DSOGraphManager.InitialGraphType graphSignalType in Enum.GetValues(typeof(DSOGraphManager.InitialGraphType)).Cast<DSOGraphManager.InitialGraphType>().ToList())
                {
                    foreach (Modes modeType in Enum.GetValues(typeof(Modes)).Cast<Modes>().ToList())
                    {
                        if (modeType != App.Context.UserSettings.Mode || graphSignalType != initialGraphType)
                            graph.GraphManager.SetSeriesVisibility(graph.Name + graphSignalType.ToString() + modeType.ToString(), false);
                    }
                }

                // Modes other than jitter draw a single curve under the series key, with the
                // signal's heat map passed along.
                if (App.Context.UserSettings.Mode != Modes.Jit)
                    graph.GraphManager.Draw(graph.Name + initialGraphType.ToString() + App.Context.UserSettings.Mode.ToString(), xvalues, yvalues, initialGraphType,
                                            true, graph.GraphColor, heatMap: heatMap);
                else
                {
                    // Polygon names are the jitter series name plus a running index. The colour
                    // handler relies on the same index range, 0 to s21PolygonCount - 1. The loop
                    // advances this counter once per polygon, so afterwards it holds how many
                    // jitter polygons were drawn. The counter is not kept per graph.
                    s21PolygonCount = 0;
                    foreach (var polygonPoints in jitterPointsPolygons)
                        graph.GraphManager.AddAnnotation(graph.Name + DSOGraphManager.InitialGraphType.Jitter.ToString() + App.Context.UserSettings.Mode.ToString() + s21PolygonCount++.ToString(),
                                            DSOGraphManager.AnnotationType.FilledPolygon, graph.GraphColor, true, polygonPoints.Key.ToArray(), polygonPoints.Value.ToArray());
                }

                // For jitter data built here the y range covers the scaled percentages, 0 to 100
                // when any bin is non-zero.
                if (resetZoom)
                {
                    graph.GraphManager.ResetVisibleRange(xvalues.Min(), xvalues.Max(), yvalues.Min(), yvalues.Max());
                }
            }
            catch (Exception ex) { MLFrameWork.Logger.Log(ex); }
        }

        /// <summary>
        /// Handles property grid edits to filter parameters. A change to the Type of CtleParams
        /// refreshes the grid. A Brush change copies the colour to the selected filter template,
        /// recolours its graph in the current mode and reruns the matching measurements for that
        /// signal.
        /// </summary>
        private async void PropertyGridObj_OnSignalPropertyValueChanged(ML.MLPropertyGrid sender, Syncfusion.Windows.PropertyGrid.ValueChangedEventArgs args)
        {
            if (sender != null && args.Property.SelectedObject is BaseFilterParams)
            {
                if (args.Property.SelectedObject.GetType() == typeof(CtleParams) && args.Property.Name == "Type")
                {
                    sender.RefreshPropertygrid();
                }
                if (args.Property.PropertyInformation.PropertyType == typeof(Brush))
                {
                    var filterParams = args.Property.SelectedObject as BaseFilterParams;
                    DSOGen3.Sections.Graph graph;
                    int polygonIndex;

                    if (filterParams != null)
                    { 
                        FiltersTemplate filtersTemplate;

                        // While the displayed filter properties view is loaded, colour changes are
                        // not handled here.
                        if (MainController.FiltersTemplateTreeView.displayedFilterProperties != null && MainController.FiltersTemplateTreeView.displayedFilterProperties.IsLoaded) return;

                        // The tree's selected item may be a TreeViewNode wrapping the template or
                        // the template itself; both forms are read.
                        if (MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem is TreeViewNode)
                        {
                            filtersTemplate = (MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;
                        }
                        else
                        {
                            filtersTemplate = MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as FiltersTemplate;
                        }
                        filtersTemplate.FilterParameters.Color = filterParams.Color;
                        // The graph is matched by an ID equal to the template's Id; with no match
                        // the colour is still stored on the template and the measurements are
                        // still rerun.
                        graph = MainController.GraphDictObj.Values.Where(g => g.ID == filtersTemplate.Id).FirstOrDefault();
                        if (graph != null)
                            graph.GraphColor = (Color)ColorConverter.ConvertFromString(args.NewValue.ToString());

                        if (graph != null && graph.DeviceSignal != null)
                        {
                            if (App.Context.UserSettings.Mode == Modes.Eye)
                                graph.GraphManager.RefreshGraphCurveColor(graph.Name, App.Context.UserSettings.IsColorGraded ? DSOGraphManager.InitialGraphType.ColorGradedEye : DSOGraphManager.InitialGraphType.NRZPAM4,
                            graph.GraphColor, graph.DeviceSignal.ParentSignal.Data[graph.ChannelIndex].xEyeDoubled, graph.DeviceSignal.yValuesDoubled, graph.DeviceSignal.heatMap, graph.DeviceSignal.PointsDist, App.Context.UserSettings.Mode.ToString());
                            if (App.Context.UserSettings.Mode == Modes.Pat)
                                graph.GraphManager.RefreshGraphCurveColor(graph.Name, DSOGraphManager.InitialGraphType.NRZPAM4, graph.GraphColor, graph.DeviceSignal.ParentSignal.Data[graph.ChannelIndex].xPattern, graph.DeviceSignal.yValuesDoubled,
                                    graph.DeviceSignal.heatMapPattern, null, App.Context.UserSettings.Mode.ToString());
                            if (App.Context.UserSettings.Mode == Modes.S21)
                                graph.GraphManager.RefreshGraphCurveColor(graph.Name, DSOGraphManager.InitialGraphType.S21, graph.GraphColor, graph.DeviceSignal.ParentSignal.Data[graph.ChannelIndex].xPattern, graph.DeviceSignal.yValuesDoubled,
                                    graph.DeviceSignal.heatMapPattern, null, App.Context.UserSettings.Mode.ToString());

                            if (App.Context.UserSettings.Mode == Modes.Jit) {
                                // Jitter polygons are recoloured by the running index used when
                                // drawing them, 0 to s21PolygonCount - 1, so the count from the
                                // last jitter render decides how many get the new colour.
                                for (polygonIndex = 0; polygonIndex < s21PolygonCount; polygonIndex++) {
                                    graph.GraphManager.RefreshGraphCurveColor(graph.Name, DSOGraphManager.InitialGraphType.Jitter, graph.GraphColor, graph.DeviceSignal.ParentSignal.Data[graph.ChannelIndex].xPattern, graph.DeviceSignal.yValuesDoubled,
                                    graph.DeviceSignal.heatMapPattern, null, App.Context.UserSettings.Mode.ToString() + polygonIndex.ToString());
                                }
                            }


                        }

                        // Only measurements selected for the current mode that hold an entry for
                        // this signal are rerun. Each ApplyMeasurement is awaited in turn before
                        // its entry is marked as not needing an update.
                        foreach (var measurementItem in MeasurementsModel.SelectedMeasurements)
                        {
                            if (App.Context.SelectedMeasurements.ContainsKey((MeasurementItemUI)measurementItem.MeasurementEnum) && measurementItem.SelectedMode == App.Context.UserSettings.Mode)
                            {
                                var signalMeasurement = App.Context.SelectedMeasurements[(MeasurementItemUI)measurementItem.MeasurementEnum]
                                                    .Where(s => s.SignalId == filtersTemplate.Id).FirstOrDefault();

                                if (signalMeasurement != null)
                                {
                                    var filterTemplate = MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(signalMeasurement.SignalId).Content as FiltersTemplate;
                                    await ApplyMeasurement(filterTemplate, (MeasurementItemUI)measurementItem.MeasurementEnum, false);
                                    signalMeasurement.ValuesNeedUpdate = false;
                                }
                            }
                        }
                        ExpandGridGroups();
                    }
                }
            }
        }
        /// <summary>
        /// Removes a filter template from the tree, the processing engine and the graphs, then
        /// refreshes every remaining graph. Only a template with a Parent is removed; for one
        /// without, only the refresh runs. The node taken out of the tree is the currently selected
        /// one, so the selection has to be the node for filtersTemplate.
        /// </summary>
        private void RemoveFilterTemplate(FiltersTemplate filtersTemplate)
        {
            if (filtersTemplate.Parent != null)
            {
                var selectedTemplate = MainController.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode;
                selectedTemplate.ParentNode.ChildNodes.Remove(selectedTemplate);

                SignalData signalData = null;
                // Without a latest signal the engine's RemoveFilter gets null signal data.
                if (App.Context.LatestSignal != null)
                {
                    signalData = App.Context.LatestSignal.FindById(filtersTemplate.Id);
                }
                App.Context.DSODevice.ProcessingEngine.RemoveFilter(filtersTemplate, signalData);
                RemoveNodeGraphs(filtersTemplate);
            }
            foreach (var graph in MainController.GraphDictObj.Values)
            {
                graph.GraphManager.Refresh(0);
            }
        }
        /// <summary>
        /// Children are handled before the template itself, so a whole subtree loses its
        /// measurements and graphs depth first. The child list and the measurement keys are copied
        /// with ToList before they are iterated.
        /// </summary>
        private void RemoveNodeGraphs(FiltersTemplate filtersTemplate)
        {
            if (filtersTemplate.Children.Count > 0)
            {
                foreach (var childNode in filtersTemplate.Children.ToList())
                {
                    RemoveNodeGraphs(childNode);
                }
            }
            // For each measurement type only the first entry for this signal is removed, together
            // with the displayed rows for each value type it holds. When no displayed row of that
            // type remains, the measurement is also removed from the left panel through its remove
            // handler, with false as the second argument.
            foreach (var measurement in App.Context.SelectedMeasurements.Keys.ToList())
            {
                var measurements = App.Context.SelectedMeasurements[measurement];
                var measurementFound = measurements.Where(sm => sm.SignalId == filtersTemplate.Id).FirstOrDefault();

                if (measurementFound != null)
                {
                    measurements.Remove(measurementFound);

                    foreach (var measType in measurementFound.Values.Keys.ToList())
                    {
                        var measurementDetail = App.Context.Measurements.DisplayedMeasurements
                            .Where(m => m.ID == filtersTemplate.Id && m.MeasurementEnum == measurement && m.MeasurementValueEnum == measType)
                            .FirstOrDefault();

                        if (measurementDetail != null)
                        {
                            App.Context.Measurements.DisplayedMeasurements.Remove(measurementDetail);
                        }
                    }
                    if (App.Context.Measurements.DisplayedMeasurements.Where(mdm => mdm.MeasurementEnum == measurement).FirstOrDefault() == null)
                    {
                        var leftPanelRemoveMeasurement = MeasurementsModel.SelectedMeasurements.Where(m => m.MeasurementEnum == measurement).FirstOrDefault();
                        if (leftPanelRemoveMeasurement != null) LeftPanelMeasurementsObj_OnRemoveMeasurementClick(leftPanelRemoveMeasurement, false);
                    }
                }
            }
            // The graph is looked up by the template's Id; a template with no graph leaves the
            // documents untouched.
            var graph = DSOGen3.MainController.GetManager().GraphDictObj.Values.Where(g => g.ID == filtersTemplate.Id).FirstOrDefault();
            if(graph != null)
            {
                var graphId = graph.ID;
                UIHelpers.RemoveGraph(this.MainController.GraphDictObj, graphId);
                // Each document item is a Grid whose first child is a graph. The loop breaks right
                // after the removal because the collection cannot be enumerated further once it
                // has changed.
                foreach (Grid docContainerGrid in DC.Items)
                {
                    if ((docContainerGrid.Children[0] as Sections.Graph).ID == graphId)
                    {
                        DC.Items.Remove(docContainerGrid);
                        break;
                    }
                }
                // Any displayed measurement rows still carrying this template's Id are removed,
                // iterating a copy of the matches.
                foreach (var measurementDetail in App.Context.Measurements.DisplayedMeasurements
                                                        .Where(s => s.ID == filtersTemplate.Id).ToList())
                {
                    App.Context.Measurements.DisplayedMeasurements.Remove(measurementDetail);
                }
            }
        }

        /// <summary>
        /// Switches the footer measurement grid's grouping. With no grouping, or grouping led by
        /// MeasurementName, it groups by SignalName then MeasurementName. It also marks the signal
        /// button selected and the measurement button not, collapses all groups and clears the
        /// recorded expanded groups. With any other leading column it clears all grouping and
        /// unselects the signal button.
        /// </summary>
        private void FooterPanelObj_OnClickGroupSignal(object myObject, RoutedEventArgs myArgs)
        {
            if (this.MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Count == 0 ||
                    this.MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions[0].ColumnName == "MeasurementName")
            {
                // BeginInit and EndInit wrap the grouping changes so the view applies them
                // together.
                this.MainController.FooterPanelObj.measurementsGrid.View.BeginInit(true);
                this.MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Clear();
                this.MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Add(new GroupColumnDescription() { ColumnName = "SignalName" });
                this.MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Add(new GroupColumnDescription() { ColumnName = "MeasurementName" });
                this.MainController.FooterPanelObj.measurementsGrid.HeaderRowHeight = 25;
                this.MainController.FooterPanelObj.measurementsGrid.View.EndInit();
                this.MainController.FooterPanelObj.btnSigFiGrp.Selected = true;
                this.MainController.FooterPanelObj.btnMeaGrp.Selected = false;
                this.MainController.FooterPanelObj.measurementsGrid.CollapseAllGroup();
                this.MainController.FooterPanelObj.ExpandedGroups.Clear();
                return;
            }

            this.MainController.FooterPanelObj.measurementsGrid.View.BeginInit(true);
            this.MainController.FooterPanelObj.measurementsGrid.GroupColumnDescriptions.Clear();
            this.MainController.FooterPanelObj.measurementsGrid.HeaderRowHeight = 25;
            this.MainController.FooterPanelObj.btnSigFiGrp.Selected = false;
            this.MainController.FooterPanelObj.measurementsGrid.View.EndInit();
        }

    }
}
