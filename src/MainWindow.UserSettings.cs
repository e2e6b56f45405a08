/*
 * Reconfigures the main window when a user setting changes, switching on the changed property's
 * name. A mode change walks every graph. For each one it turns off the histogram and clears
 * markers, then sets axis units for the new mode on both the graph manager and the graph control.
 * It also hides annotations of measurements bound to other modes, recomputes mode data where
 * needed and redraws. Still inside the per-graph loop, it prunes the displayed measurements to the
 * new mode and reapplies the matching selected ones with sequential awaits. Theme, signal coding
 * and aspect ratio changes go to theme handling, label and button updates, or autoscaling.
 */
using DSOGen3.Properties;
using DSOGen3.Sections;
using DSOGraphManager;
using Fenlato.DSO.DotNet.SystemFramework;
using Fenlato.UIUtilities.Chart;
using Syncfusion.UI.Xaml.TreeView;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using static DSOGen3.Extensions;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ML.MLChromelessWindow, INotifyPropertyChanged
    {
        #region Event Handlers

        // - This event handler will be triggered whenever a setting in UserSettingsModel class has changed 
        private async void UserSettingsData_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A colour-grading change does nothing here; the flag is only read when Eye mode
                // redraws its curve further down.
                case nameof(userSettingsData.IsColorGraded):
                    break;
                case nameof(userSettingsData.Mode):

                    // The marker popup is closed once, before any graph is reconfigured for the
                    // new mode.
                    if (markerPopup.IsOpen)
                    {
                        markerPopup.Close();
                    }

                    // Every graph is processed, including those without a signal, up to the null
                    // check below.
                    foreach (var graph in MainController.GraphDictObj.Values)
                    {
                        // If histogram is enabled, close it when changing mode
                        if (graph.HistogramEnabled)
                        {
                            // Turning the histogram off hides its polygon annotation first and
                            // then clears the flag, so the next mode starts with no histogram
                            // drawn.
                            graph.GraphManager.HideAnnotation("Polygon", true);
                            graph.HistogramEnabled = false;
                        }// When showing new signal, reset all markers

                        // Markers are removed before the signal check, so even graphs with no
                        // DeviceSignal lose their markers on a mode change.
                        graph.GraphManager.RemoveMarkers();


                        // A graph with no signal gets no unit, redraw or measurement work, because
                        // the measurement pruning and reapplying below also sit inside this loop.
                        if (graph.DeviceSignal == null)
                        {
                            continue;
                        }

                        #region Marker Implementation
                        // Marker-----------------------------------------
                        // Find max and min value of X and Y of signal
                        var signalXMin = graph.DeviceSignal.xEyeDoubled.Min();
                        var signalXMax = graph.DeviceSignal.xEyeDoubled.Max();
                        var signalYMin = graph.DeviceSignal.yValues.Min();
                        var signalYMax = graph.DeviceSignal.yValues.Max();

                        Point oldMarker1 = new Point();
                        Point oldMarker2 = new Point();

                        // If there is any current max and min at Time domain
                        if (_zoomBoundries.ContainsKey(graph))
                        {
                            // _zoomBoundries holds per-graph, per-axis ranges as Points with X as
                            // minimum and Y as maximum. So oldMarker1 is the top-left corner
                            // (xMin, yMax) and oldMarker2 the bottom-right (xMax, yMin). Example:
                            // x range (10, 50) and y range (-3, 7) give (10, 7) and (50, -3).
                            // Without ranges for both axes both points stay at (0, 0).
                            if (_zoomBoundries[graph].ContainsKey(graph.AxisXName) && _zoomBoundries[graph].ContainsKey(graph.AxisYName))
                            {
                                var xMin = _zoomBoundries[graph][graph.AxisXName].X;
                                var xMax = _zoomBoundries[graph][graph.AxisXName].Y;
                                var yMax = _zoomBoundries[graph][graph.AxisYName].Y;
                                var yMin = _zoomBoundries[graph][graph.AxisYName].X;

                                oldMarker1 = new Point(xMin, yMax);
                                oldMarker2 = new Point(xMax, yMin);
                            }
                        }

                        // Marker-----------------------------------------
                        #endregion

                        switch (App.Context.UserSettings.Mode)
                        {
                            // Eye is the only mode that shows the histogram button; the default
                            // branch collapses it.
                            case Modes.Eye:
                                {
                                    // Manipulate histogram
                                    graph.GraphControls.btnHistogram.Visibility = Visibility.Visible;

                                    // Find out if there is prev cursor active, hide it
                                    graph.GraphManager.HideAnnotation("Polygon", true);

                                    // Restoring unit xy label for time domain
                                    graph.GraphManager.SetXUnitLabelProvider(new TimeLabelProvider());
                                    // Time-domain X labels come from TimeLabelProvider with the
                                    // unit text hidden. Y shows μW when the channel at
                                    // ChannelIndex is optical and mV otherwise.
                                    graph.GraphManager.SetXShowUnit(false);
                                    graph.GraphManager.SetYUnitLabel(App.Context.DSODevice.ConfigurationData.IsOptical[graph.ChannelIndex] ? "μW" : "mV");
                                    graph.GraphManager.SetYUnitLabelProvider(null);
                                    graph.GraphManager.SetYShowUnit(true);

                                    // Move to Graph Control to be able to have own unit
                                    graph.ChangeXUnit(" ps");
                                    // The graph control keeps its own unit strings, here with a
                                    // leading space, separate from the manager's axis labels.
                                    graph.ChangeYUnit($" {(App.Context.DSODevice.ConfigurationData.IsOptical[graph.ChannelIndex] ? "μW" : "mV")}");

                                    // The axis is updated only after all label settings are
                                    // applied, so it picks up the full set at once.
                                    graph.GraphManager.UpdateAxis();

                                    // Measurement maintenance
                                    foreach (var selectedMeasurement in MeasurementsModel.SelectedMeasurements)
                                    {
                                        // Annotations are keyed by the measurement enum's string
                                        // name; any selected measurement not bound to Eye has its
                                        // annotation hidden.
                                        if (selectedMeasurement.SelectedMode != Modes.Eye)
                                        {
                                            graph.GraphManager.HideAnnotation(selectedMeasurement.MeasurementEnum.ToString(), true);
                                        }
                                    }

                                    // Eye draws xEyeDoubled against yValuesDoubled with heatMap.
                                    // The curve type is ColorGradedEye when colour grading is on
                                    // and NRZPAM4 otherwise, and the mode name is passed as text.
                                    graph.GraphManager.RefreshGraphCurveColor(
                                        graph.Name,
                                        App.Context.UserSettings.IsColorGraded ? InitialGraphType.ColorGradedEye : InitialGraphType.NRZPAM4,
                                        graph.GraphColor,
                                        graph.DeviceSignal.xEyeDoubled,
                                        graph.DeviceSignal.yValuesDoubled,
                                        graph.DeviceSignal.heatMap,
                                        null,
                                        App.Context.UserSettings.Mode.ToString());

                                    RenderSciChart(graph);
                                    break;
                                }
                            // Pat matches Eye's axis setup but leaves the histogram button
                            // visibility unchanged and always uses NRZPAM4.
                            case Modes.Pat:
                                {
                                    // Find out if there is prev cursor active, hide it
                                    graph.GraphManager.HideAnnotation("Polygon", true);

                                    // Restoring unit xy label for time domain
                                    graph.GraphManager.SetXUnitLabelProvider(new TimeLabelProvider());
                                    graph.GraphManager.SetXShowUnit(false);
                                    graph.GraphManager.SetYUnitLabel(App.Context.DSODevice.ConfigurationData.IsOptical[graph.ChannelIndex] ? "μW" : "mV");
                                    graph.GraphManager.SetYUnitLabelProvider(null);
                                    graph.GraphManager.SetYShowUnit(true);

                                    // Move to Graph Control to be able to have own unit
                                    graph.ChangeXUnit(" ps");
                                    graph.ChangeYUnit($" {(App.Context.DSODevice.ConfigurationData.IsOptical[graph.ChannelIndex] ? "μW" : "mV")}");

                                    graph.GraphManager.UpdateAxis();

                                    foreach (var selectedMeasurement in MeasurementsModel.SelectedMeasurements)
                                    {
                                        if (selectedMeasurement.SelectedMode != Modes.Pat)
                                        {
                                            graph.GraphManager.HideAnnotation(selectedMeasurement.MeasurementEnum.ToString(), true);
                                        }
                                    }

                                    // Pat's X data is the per-channel xPattern taken from the
                                    // parent signal, with heatMapPattern in place of heatMap.
                                    graph.GraphManager.RefreshGraphCurveColor(
                                        graph.Name,
                                        InitialGraphType.NRZPAM4,
                                        graph.GraphColor,
                                        graph.DeviceSignal.ParentSignal.Data[graph.ChannelIndex].xPattern,
                                        graph.DeviceSignal.yValuesDoubled,
                                        graph.DeviceSignal.heatMapPattern,
                                        null,
                                        App.Context.UserSettings.Mode.ToString());

                                    RenderSciChart(graph);
                                    break;
                                }
                            // Any mode other than Eye and Pat lands here. Only S21 and Jit get
                            // new units and a redraw; other modes just lose the histogram button
                            // and polygon.
                            default:
                                {
                                    // Manipulate histogram
                                    graph.GraphControls.btnHistogram.Visibility = Visibility.Collapsed;

                                    // Find out if there is prev cursor active, hide it
                                    graph.GraphManager.HideAnnotation("Polygon", true);

                                    // If cursor diabled by previous mode, but this mode cannot apply cursor,
                                    // then the cursor icon need to undo the graying
                                    // And this is determined if markerPopup is open
                                    if (graph.HistogramEnabled)
                                    {
                                        // In this branch the histogram flag is cleared only while
                                        // the marker popup is open.
                                        if (markerPopup.IsOpen)
                                        {
                                            graph.HistogramEnabled = false;
                                        }
                                    }

                                    // Only S21 and Jit get new units and a redraw; any other mode
                                    // keeps its previous axis setup.
                                    if(App.Context.UserSettings.Mode == Modes.S21)
                                    {
                                        foreach (var selectedMeasurement in MeasurementsModel.SelectedMeasurements)
                                        {
                                            if (selectedMeasurement.SelectedMode != Modes.S21)
                                            {
                                                graph.GraphManager.HideAnnotation(selectedMeasurement.MeasurementEnum.ToString(), true);
                                            }
                                        }

                                        String message = "";
                                        // CalculateSParam reports problems through the ref
                                        // message; an empty string means nothing to show.
                                        App.Context.DSODevice.ConfigurationData.CalculateSParam(graph.DeviceSignal, ref message);

                                        // S21 uses frequency against magnitude, GHz and dB, with
                                        // the unit text shown and no label providers.
                                        graph.GraphManager.SetXUnitLabel("GHz");
                                        graph.GraphManager.SetXUnitLabelProvider(null);
                                        graph.GraphManager.SetXShowUnit(true);
                                        graph.GraphManager.SetYUnitLabel("dB");
                                        graph.GraphManager.SetYUnitLabelProvider(null);
                                        graph.GraphManager.SetYShowUnit(true);

                                        // Move to Graph Control to be able to have own unit
                                        graph.ChangeXUnit("GHz");
                                        graph.ChangeYUnit($"db");


                                        graph.GraphManager.UpdateAxis();
                                        RenderSciChart(graph);

                                        // The message box appears after the redraw, so the
                                        // recomputed graph is already visible behind it.
                                        if (message != "")
                                        {
                                            ML.MLMsgBox.Show("DSO", message, MessageBoxButton.OK);
                                        }
                                    }
                                    else if (App.Context.UserSettings.Mode == Modes.Jit)
                                    {
                                        foreach (var selectedMeasurement in MeasurementsModel.SelectedMeasurements)
                                        {
                                            if (selectedMeasurement.SelectedMode != Modes.Jit)
                                            {
                                                graph.GraphManager.HideAnnotation(selectedMeasurement.MeasurementEnum.ToString(), true);
                                            }
                                        }

                                        // Random and periodic jitter are computed on the signal
                                        // before the Jit redraw, whose axes use the same
                                        // time-domain setup as Eye and Pat.
                                        App.Context.DSODevice.ProcessingEngine.CalculateRjAndPj(graph.DeviceSignal);

                                        graph.GraphManager.SetXUnitLabelProvider(new TimeLabelProvider());
                                        graph.GraphManager.SetXShowUnit(false);
                                        graph.GraphManager.SetYUnitLabel(App.Context.DSODevice.ConfigurationData.IsOptical[graph.ChannelIndex] ? "μW" : "mV");
                                        graph.GraphManager.SetYUnitLabelProvider(null);
                                        graph.GraphManager.SetYShowUnit(true);

                                        // Move to Graph Control to be able to have own unit
                                        graph.ChangeXUnit(" ps");
                                        graph.ChangeYUnit($" {(App.Context.DSODevice.ConfigurationData.IsOptical[graph.ChannelIndex] ? "μW" : "mV")}");

                                        graph.GraphManager.UpdateAxis();
                                        RenderSciChart(graph);
                                    }
                                    break;
                                }
                        }

                        // Pop out measurement from displayed measurements
                        foreach (var displayedMeasurement in
                            App.Context.Measurements.DisplayedMeasurements
                            .Where(m => m.SelectedMode != App.Context.UserSettings.Mode).ToList())
                        {
                            // The ToList snapshot lets entries be removed from
                            // DisplayedMeasurements without modifying the collection being
                            // enumerated.
                            App.Context.Measurements.DisplayedMeasurements.Remove(displayedMeasurement);
                        }

                        // Compute and add any that is selected into displayed measurements
                        foreach (var measInCollection in MeasurementsModel.SelectedMeasurements)
                        {
                            // A measurement is reapplied only when it has per-signal records in
                            // App.Context.SelectedMeasurements and is bound to the new mode.
                            if (App.Context.SelectedMeasurements.ContainsKey(measInCollection.MeasurementEnum.Value) &&
                                measInCollection.SelectedMode == App.Context.UserSettings.Mode)
                            {
                                foreach (var measForCurSignal in App.Context.SelectedMeasurements[measInCollection.MeasurementEnum.Value])
                                {
                                    // Each record's SignalId locates its filter template node in
                                    // the tree view; the 'as' cast yields null if the node content
                                    // is not a FiltersTemplate.
                                    var filtTemplate = MainController.FiltersTemplateTreeView.tvFiltersTemplates
                                        .FindByFilterTemplateID(measForCurSignal.SignalId).Content as FiltersTemplate;


                                    // Records are applied one at a time with await, so each
                                    // completes before the next starts.
                                    await ApplyMeasurement(filtTemplate,
                                                    measInCollection.MeasurementEnum.Value, measForCurSignal.ValuesNeedUpdate);
                                    // The flag is passed in and then reset, so a later graph
                                    // iteration or mode change applies the same record with false
                                    // unless something sets it again.
                                    measForCurSignal.ValuesNeedUpdate = false;
                                }
                            }
                        }

                    }
                    break;
                case nameof(userSettingsData.Theme):
                    // Theme changes are handed on with the current theme value.
                    ConfigSettings_OnThemeChanged(App.Context.UserSettings.Theme);
                    break;
                case nameof(userSettingsData.SignalCoding):

                    // NRZ labels the line rate in Gbit/s and shows the jitter mode button, while
                    // PAM4 uses GBaud and hides it. Any other coding leaves both unchanged.
                    if (userSettingsData.SignalCoding == SignalCodingEnum.NRZ)
                    {
                        MainController.DevicePropertiesPanelObj.ConfigSettings.lbLinerate.LabelContent = "Gbit/s";
                        MainController.OthersSettingsPanelObj.btnJitterMode.Visibility = Visibility.Visible;
                    }
                    if (userSettingsData.SignalCoding == SignalCodingEnum.PAM4)
                    {
                        MainController.DevicePropertiesPanelObj.ConfigSettings.lbLinerate.LabelContent = "GBaud";
                        MainController.OthersSettingsPanelObj.btnJitterMode.Visibility = Visibility.Collapsed;
                    }
                    break;
                case nameof(userSettingsData.AspectRatio):
                    // A new aspect ratio rescales every graph.
                    AutoScaleAllGraphs();
                    break;
            }
        }
    }
    #endregion
}
