/*
 * Builds a docked graph panel for one filter template and fills it from the most recent device
 * signal. The method first creates the graph, wires its events, stores it in the shared
 * MainController.GraphDictObj keyed by the template Id, and adds it as a document tab. It then
 * gives the graph its own copies of the selected measurements and sets its scale. If a matching
 * signal exists, it runs the processing for the current mode, renders the chart, re-applies the
 * measurements and resets the zoom.
 */
using DSOGen3.Sections;
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DSOGen3
{
    public partial class MainWindow
    {
        /// <summary>
        /// Being async void, callers cannot await it. It stops early, leaving an empty docked
        /// graph, when there is no latest signal or no signal with the template's Id.
        /// </summary>
        private async void RenderFilteredSignal(FiltersTemplate filtersTemplate, int channelIndex)
        {
            Graph g = null;

            // The optical flag is false when no device is connected; otherwise it is read per
            // channel, so channelIndex must be a valid index into IsOptical.
            g = new Graph(App.Context.DSODevice != null ? App.Context.DSODevice.ConfigurationData.IsOptical[channelIndex] : false)
            {
                Name = $"pnlGraph{NextGraphIndex++}",
                ID = filtersTemplate.Id,
                Index = MainController.GraphDictObj.Count + 1,
                Title = filtersTemplate.FullPathName,
                ChannelIndex = channelIndex
            };

            g.OnClearGraph += Graph_OnClearGraph;
            g.OnResetZoomGraph += G_OnResetZoomGraph;
            // Removing the handler before adding it keeps the histogram handler from being
            // attached twice.
            g.OnHistogramClick -= G_OnHistogramClick;
            g.OnHistogramClick += G_OnHistogramClick;
            g.OnMarkerClick += G_OnMarkerClick;
            g.SizeChanged += G_SizeChanged;
            g.GraphVisibleRangeUpdated += VisibleRangeUpdated;
            g.OnHandButtonClick += G_OnHandButtonClick;

            Dispatcher.Invoke(() => { g.GraphColor = ((SolidColorBrush)filtersTemplate.FilterParameters.Color).Color; });
            g.GraphColor = ((SolidColorBrush)filtersTemplate.FilterParameters.Color).Color;
            // TryAdd does nothing if the Id is already a key, but the new graph is still docked
            // and rendered below.
            MainController.GraphDictObj.TryAdd(filtersTemplate.Id, g);

            var grd = new Grid();
            grd.Name = g.Name;
            grd.AllowDrop = false;
            grd.DragOver += Grd_DragOver;
            grd.Width = double.NaN;
            grd.Height = double.NaN;
            grd.Width = double.NaN;
            grd.Height = double.NaN;
            grd.SizeChanged += Grd_SizeChanged;
            // A single star-sized row and column let the graph fill the whole tab.
            grd.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grd.Children.Add(g);

            // The grid becomes a document tab that can merge with other documents but cannot be
            // docked elsewhere.
            Syncfusion.Windows.Tools.Controls.DockingManager.SetState(grd, Syncfusion.Windows.Tools.Controls.DockState.Document);
            Syncfusion.Windows.Tools.Controls.DockingManager.SetDockAbility(grd, Syncfusion.Windows.Tools.Controls.DockAbility.None | Syncfusion.Windows.Tools.Controls.DockAbility.AllowMerge);
            Syncfusion.Windows.Tools.Controls.DockingManager.SetIsNative(grd, true);
            Syncfusion.Windows.Tools.Controls.DockingManager.SetHeader(grd, filtersTemplate.FullPathName);
            Syncfusion.Windows.Tools.Controls.DockingManager.SetCanDock(grd, false);

            MainController.DockingManagerObj.Children.Add(grd);
            MainController.DockingManagerObj.CloseTabs = Syncfusion.Windows.Tools.Controls.CloseTabsMode.ActiveTab;

            // The graph's style comes from the user setting, and its colour comes from the
            // template.
            g.GraphManager.SetupGraph(g.Name, App.Context.UserSettings.IsColorGraded ? DSOGraphManager.InitialGraphType.ColorGraded : DSOGraphManager.InitialGraphType.BlackAndWhite, g.GraphColor);

            if (MeasurementsModel.SelectedMeasurements.Count > 0)
            {
                foreach (var uCMeasurement in MeasurementsModel.SelectedMeasurements)
                {
                    // Each graph gets copies, so changes to its measurements do not touch the
                    // instances in the model list.
                    UCMeasurement cloneMeasurement = uCMeasurement.Copy();
                    g.LstSelectedMeasurements.Add(cloneMeasurement);
                }
            }

            AutoScaleAllGraphs(g);

            var latestSignal = App.Context.LatestSignal;
            if (latestSignal == null)
                return;

            g.DeviceSignal = latestSignal.FindById(filtersTemplate.Id);
            if (g.DeviceSignal == null)
                return;
            string customError = "";
            // In S21 mode the S-parameters are computed on this signal. Any error text comes back
            // through customError and is shown only after rendering.
            if (App.Context.UserSettings.Mode == Modes.S21)
            {
                App.Context.DSODevice.ConfigurationData.CalculateSParam(g.DeviceSignal, ref customError);
            }
            else if (App.Context.UserSettings.Mode == Modes.Jit)
            {
                // In Jit mode every stored graph is reprocessed, not only the new one. The axes
                // switch to picoseconds and to μW or mV according to each graph's channel.
                foreach (Graph graphtemp in MainController.GraphDictObj.Values) // Run JITPJ for all Selected graphs and hides the absent Modes of Measurement
                {
                    foreach (var disableMeasurement in MeasurementsModel.SelectedMeasurements)
                    {
                        if (disableMeasurement.SelectedMode != Modes.Jit)
                        {
                            graphtemp.GraphManager.HideAnnotation(disableMeasurement.MeasurementEnum.ToString(), true);
                        }
                    }
                    App.Context.DSODevice.ProcessingEngine.CalculateRjAndPj(graphtemp.DeviceSignal);
                    graphtemp.GraphManager.SetXUnitLabelProvider(new DSOGraphManager.TimeLabelProvider());
                    graphtemp.GraphManager.SetXShowUnit(false);
                    graphtemp.GraphManager.SetYUnitLabel(App.Context.DSODevice.ConfigurationData.IsOptical[graphtemp.ChannelIndex] ? "μW" : "mV");
                    graphtemp.GraphManager.SetYUnitLabelProvider(null);
                    graphtemp.GraphManager.SetYShowUnit(true);
                    graphtemp.ChangeXUnit(" ps");
                    graphtemp.ChangeYUnit($" {(App.Context.DSODevice.ConfigurationData.IsOptical[graphtemp.ChannelIndex] ? "μW" : "mV")}");
                    graphtemp.GraphManager.UpdateAxis();
                }
            }
            RenderSciChart(g, null, null, true);
            if (customError != "")
                MLMsgBox.Show("DSO", customError, MessageBoxButton.OK);

            foreach (UCMeasurement ucm in MeasurementsModel.SelectedMeasurements)
            {
                // Only measurements whose selected mode equals the current mode, and that have a
                // stored entry for that mode, are re-applied.
                if (App.Context.SelectedMeasurements.ContainsKey(ucm.MeasurementEnum.Value) && ucm.SelectedMode == App.Context.UserSettings.Mode)
                {
                    var sms = App.Context.SelectedMeasurements[ucm.MeasurementEnum.Value];
                    var sm = sms.Where(s => s.Mode == ucm.SelectedMode).FirstOrDefault();
                    if (sm == null)
                    {
                        continue;
                    }
                    // find filter template
                    var filterTemplate = (Extensions.FindByFilterTemplateID(MainController.FiltersTemplateTreeView.tvFiltersTemplates, sm.SignalId).Content) as FiltersTemplate;
                    // Each measurement is awaited in turn. ValuesNeedUpdate is cleared afterwards,
                    // so the next call passes false for it.
                    await ApplyMeasurement(filterTemplate, ucm.MeasurementEnum.Value, sm.ValuesNeedUpdate);
                    sm.ValuesNeedUpdate = false;
                }
            }
            ExpandGridGroups();
            // The zoom is reset last, after the measurements and the grid grouping have been
            // applied.
            G_OnResetZoomGraph(g, null);
        }

    }
}
