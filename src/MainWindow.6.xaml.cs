using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

//Controls
using ML;
using DSOGen3.Windows;
using Fenlato.DSO.DotNet.SystemFramework;
using DSOGen3.Sections;
using DSOGen3.Collections;
using DSOGen3.Helpers;
using static Fenlato.DSO.DotNet.SystemFramework.MeasurementItem;
using DSOGen3.Measurements;
using DSOGen3.Factory;
using DSOGen3.Classes;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Refreshes every measurement row for one graph. The engine is started and its resolution
        /// changed before any UI work. Three dispatcher operations are then queued: show the
        /// overlay, rebuild the grid, and hide the overlay. They share the default priority, so
        /// they run in that order on the UI thread, but this method returns before they run.
        /// </summary>
        public async Task AddChannelsAnalysisToGraph(DSOGen3.Sections.Graph g)
        {
            // Starting the engine runs on the thread pool so the calling thread is not held while
            // it starts.
            if (!App.Context.IsEngineStarted)
                _ = await Task.Run(() => App.Context.DSODevice.Device.ProcessingEngine.StartEngine());
            var ReservedSpace = DSOGen3.Measurements.MeasurementsManager.GetReservedSpace(g, App.Context.DSODevice.Device.ProcessingEngine, App.Context.UserSettings.ScreenTargetResolution);
            // The reserved space must print as a whole number from 0 to 65535, or ushort.Parse
            // throws before the resolution changes.
            await App.Context.DSODevice.Device.ProcessingEngine.ChangeResolution((ushort)ushort.Parse(ReservedSpace.ToString()));
            // The analysis is told only after the awaited resolution change has completed.
            g.Analysis.ResolutionChanged();

            App.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                LoadingPanel.LoadingText = "";

                var loadingPanelProperties = new LoadingPanelProperties()
                {
                    BitmapWidth = 130,
                    BitmapHeight = 100,
                    BackgroundOpacity = 0.1,
                    BackgroundBrush = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FF393735"))),
                    TextBrush = App.Context.UserSettings.Theme == MLThemes.Themes.Light ? Brushes.Black : Brushes.White,
                    TextSize = 20,
                };

                LoadingPanel.ShowLoadingPanel(MainContext, loadingPanelProperties);
            }));

            App.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                // The template is looked up by channel index and then by graph ID. Its
                // FullPathName and Id label every row built below, and the matching further down
                // keys on its Id.
                FiltersTemplate filter = App.Context.DSODevice.ProcessingEngine.FiltersTemplates[g.ChannelIndex].FindById(g.ID);

                bool newMeasure = false;
                ObservableCollection<MeasurementDetailModel> _tempMeasure
                    = new ObservableCollection<MeasurementDetailModel>();

                // This flattens the data to one row per measurement and value type. For example,
                // two measurements with three value types each give six rows.
                foreach (KeyValuePair<MeasurementItemUI,
                        MeasurementData> MeasData in g.MeasurementsData)
                {
                    foreach (KeyValuePair<MeasurementItemType,
                             MeasurementItemData> innerMeasData in MeasData.Value.MeasurementsValues)
                    {
                        // The value and name come from the last measurement item. A NaN value
                        // shows as 0, and a blank unit gives the name alone instead of "Name
                        // (unit)". The "E3" format gives scientific notation with three decimals,
                        // so 0.0012345 becomes "1.235E-003". IsRemoved is read from the current
                        // detail rows, so it has to be built before those rows are cleared below.
                        _tempMeasure.Add(new MeasurementDetailModel()
                        {
                            SignalName = filter.FullPathName,
                            ID = filter.Id,
                            MeasurementName = UIHelpers.AsString(MeasData.Key),
                            MeasurementEnum = MeasData.Key,
                            MeasurementValueEnum = innerMeasData.Key,
                            Min = innerMeasData.Value.Min,
                            Max = innerMeasData.Value.Max,
                            StandardDeviation = innerMeasData.Value.StDev.ToString("E3"),
                            Average = innerMeasData.Value.Avg.ToString("E3"),
                            ValueName = Enumerable.Last(innerMeasData.Value.MeasurementItems).Unit.Trim() == string.Empty
                                  ? Enumerable.Last(innerMeasData.Value.MeasurementItems).DisplayName
                                  : Enumerable.Last(innerMeasData.Value.MeasurementItems).DisplayName + " (" + Enumerable.Last(innerMeasData.Value.MeasurementItems).Unit + ")",
                            Value = double.IsNaN(Enumerable.Last(innerMeasData.Value.MeasurementItems).DisplayValue[0])
                                  ? 0 : Enumerable.Last(innerMeasData.Value.MeasurementItems).DisplayValue[0],
                            Color = new SolidColorBrush(g.GraphColor),
                            BackColor = Common.GetCellBackgroundColor(new SolidColorBrush(g.GraphColor), new SolidColorBrush(Color.FromRgb(57, 60, 64))),
                            Graphics = new Dictionary<Dictionary<MeasurementItemType, MeasurementItemUI>,
                                       List<MeasurementGraphicItem>> { { new Dictionary<MeasurementItemType, MeasurementItemUI>()                                                                      { { innerMeasData.Key,MeasData.Key } },
                                                                       MeasData.Value.Graphics.ToList() } },
                            IsRemoved = g.LstSelectedMeasurements.Where(mm => mm.MeasurementDetail.Where(m => m.IsRemoved
                                        && (m.MeasurementEnum == MeasData.Key && m.MeasurementValueEnum == innerMeasData.Key)).FirstOrDefault() != null).FirstOrDefault() != null ? true : false,
                            SelectedMode = App.Context.UserSettings.Mode
                        });
                    }
                }

                // This must run after the rows above have copied the IsRemoved flags from these
                // lists.
                foreach (UCMeasurement mm in g.LstSelectedMeasurements )
                {
                    mm.MeasurementDetail.Clear();
                }

                foreach (UCMeasurement graphMeas in g.LstSelectedMeasurements)
                {
                    // Each measurement control gets only the rows of its own measurement for this
                    // graph.
                    foreach (MeasurementDetailModel m in _tempMeasure
                        .Where(m => m.MeasurementEnum == graphMeas.MeasurementEnum
                        && m.ID == filter.Id)
                        .ToArray())
                    {
                        // Update existing grid measurements with new values
                        graphMeas.MeasurementDetail.Add(m);

                        // An existing displayed row is matched on measurement, ID and value type,
                        // and is updated in place rather than added again.
                        var measurements = App.Context.Measurements.DisplayedMeasurements
                            .Where(m1 => m1.MeasurementEnum == m.MeasurementEnum && m1.ID == (m.ID) && m1.MeasurementValueEnum == m.MeasurementValueEnum)
                            .FirstOrDefault();

                        if (measurements != null)
                        {
                                    measurements.Value = m.Value;
                                    measurements.Max = m.Max;
                                    measurements.Min = m.Min;
                                    // A standard deviation of "-1" is shown as a blank cell.
                                    measurements.StandardDeviation = (m.StandardDeviation.Equals("-1")) ? "" : m.StandardDeviation.ToString();
                                    measurements.Average = m.Average.ToString();
                                    measurements.Color = m.Color;
                                    measurements.BackColor = Common.GetCellBackgroundColor(m.Color, new SolidColorBrush(Color.FromRgb(57, 60, 64)));

                        }
                        else
                        {
                            // A new grid row is added only if it is not flagged removed and its
                            // measurement is selected for the current mode. Adding one sets
                            // newMeasure so the groups get expanded.
                            if (!m.IsRemoved)
                            {
                                if (MeasurementsModel.SelectedMeasurements.Where(m1 => m1.MeasurementEnum == graphMeas.MeasurementEnum && m1.SelectedMode == App.Context.UserSettings.Mode).ToList().Count > 0)
                                {
                                    newMeasure = true;

                                    if (m.StandardDeviation.Equals("-1"))
                                        m.StandardDeviation = "";

                                    App.Context.Measurements.DisplayedMeasurements.Add(m);
                                }
                            }
                        }

                    }
                }

                // Markers are drawn only while the footer's hide-markers box is unchecked.
                if (!MainController.FooterPanelObj.chkbxHideMarkers.IsChecked)
                {
                    foreach (var meas in g.MeasurementsData)
                    {
                        DSOGen3.Factory.MeasurementsFactory.Draw(meas.Key, meas.Value.Graphics, g);
                    }
                }

                App.Context.Measurements.DisplayedMeasurements.OrderBy(x => x.SignalName);


                //if we added a new grid row then expand it
                if (newMeasure)
                {
                    ExpandGridGroups();
                }
            }));

            App.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                LoadingPanel.HideLoadingPanel(MainContext);

            }));

        }


        /// <summary>
        /// Recomputes one measurement for one channel template and refreshes its markers and grid
        /// rows. The overlay is shown first, and every exit path queues a call to hide it.
        /// </summary>
        public async void AddChannelsAnalysisToMeasurement(FiltersTemplate filtersTemplate, MeasurementItemUI measurement)
        {

            App.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                LoadingPanel.LoadingText = "";

                var loadingPanelProperties = new LoadingPanelProperties()
                {
                    BitmapWidth = 130,
                    BitmapHeight = 100,
                    BackgroundOpacity = 0.1,
                    BackgroundBrush = new SolidColorBrush(((Color)ColorConverter.ConvertFromString("#FF393735"))),
                    TextBrush = App.Context.UserSettings.Theme == MLThemes.Themes.Light ? Brushes.Black : Brushes.White,
                    TextSize = 20,
                };

                LoadingPanel.ShowLoadingPanel(MainContext, loadingPanelProperties);
            }));



            var graph = Channels.ChannelsManager.LoadedChannels.Where(g => g.ID == filtersTemplate.Id).FirstOrDefault();
            var scopeMeasurement = graph.MeasurementsData.FirstOrDefault(x => x.Key == measurement);

            // At least one stored measurement must exist for this signal, or Last throws.
            var lastSignalMeasurement = Measurements.MeasurementsManager.Measurements.Where(sm => sm.SignalId == filtersTemplate.Id).Last();


            var measurementaddeditem = await MeasurementsFactory.AddMeasurementAsync(graph, scopeMeasurement.Value);

            // FP has two entries, magnitude and frequency. Both take their display values from the
            // value history instead of from GetMeasureValue.
            if (measurement == MeasurementItemUI.FP)
            {
                var y = graph.Measurements.Where(x => x.MeasurementEnum == MeasurementItemUI.FP).ToList();

                y.First(x => (MeasurementVisualParameter)x.SignalMeasurement.MeasurementResults[MeasurementItemType.FP].MeasurementItem == MeasurementVisualParameter.Magnitude).
                    MeasurementValue.DisplayValue[0] =
                    graph.MeasurementsData[MeasurementItemUI.FP].MeasurementsValues[MeasurementItemType.FP].ValueHistory.First(a => (MeasurementVisualParameter)a.MeasurementItem == MeasurementVisualParameter.Magnitude).Value;
                y.First(x => (MeasurementVisualParameter)x.SignalMeasurement.MeasurementResults[MeasurementItemType.FP].MeasurementItem == MeasurementVisualParameter.Frequency).
                    MeasurementValue.DisplayValue[0] =
                    graph.MeasurementsData[MeasurementItemUI.FP].MeasurementsValues[MeasurementItemType.FP].ValueHistory.First(a => (MeasurementVisualParameter)a.MeasurementItem == MeasurementVisualParameter.Frequency).Value;

            }
            else
            {
                if (measurementaddeditem.MeasurementType != MeasurementItemUI.None)
                {
                    if (measurementaddeditem.MeasurementType != MeasurementItemUI.None)
                    {
                        try
                        {
                            MeasurementsFactory.GetMeasureValue(measurementaddeditem, lastSignalMeasurement);
                        }
                        catch (MeasurementCalculationFailed ex)
                        {
                            // The failure box appears only in single capture mode. Wrapping the
                            // synchronous Invoke in Task.Run keeps this handler from waiting on
                            // the UI thread.
                            _ = Task.Run(() => App.Current.Dispatcher.Invoke(() =>
                            {
                                if (App.Context.UserSettings.CaptureMode == CaptureModes.Single)
                                {
                                    MLMsgBox.Show("Measurement Failed", ex.Message + "\nTarget Signal: " + filtersTemplate.Name);
                                }
                            }));


                        }


                    }
                }
            }

            // When the graph's resolution changed, this call only hides the overlay and stops,
            // with no markers drawn and no grid update.
            if (graph.ResolutionChangedState == true)
            {

                App.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    LoadingPanel.HideLoadingPanel(MainContext);
                }));
                return;
            }
            if (!MainController.FooterPanelObj.chkbxHideMarkers.IsChecked)
            {
                DSOGen3.Factory.MeasurementsFactory.Draw(measurement, graph.MeasurementsData[measurement].Graphics, graph);

            }

            foreach (var item in graph.Measurements.OfType<MeasurementDetailModel>().Where(m => (m.MeasurementEnum == measurementaddeditem.MeasurementType)))
            {
                App.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    item.DBgOnChanged();
                }));
            }

            // These lists are cleared now and refilled by the dispatcher operation queued below.
            foreach (UCMeasurement mm in graph.LstSelectedMeasurements.Where(m => m.MeasurementEnum.Value == measurement))
            {
                mm.MeasurementDetail.Clear();
            }


            App.Current.Dispatcher.BeginInvoke(new Action(delegate
            {


                // Each row is added to the first control for this measurement. A Min, Max or Avg
                // of -1 becomes NaN, a positive infinite Avg also becomes NaN, and a StdDev of -1
                // becomes blank. A NaN value stays NaN here. Each row keeps only the graphics
                // whose item type matches its own value type.
                foreach (var item in graph.Measurements.Where(m => m.MeasurementEnum == measurementaddeditem.MeasurementType))
                {

                    // Update existing grid measurements with new values
                    graph.LstSelectedMeasurements.Where(i => i.MeasurementEnum.Value == measurement).FirstOrDefault().MeasurementDetail.Add(
                        new MeasurementDetailModel()
                        {

                            SignalName = filtersTemplate.FullPathName,
                            ID = filtersTemplate.Id,
                            MeasurementValueEnum = (MeasurementItemType)item.SignalMeasurement.Id,
                            MeasurementName = UIHelpers.AsString(measurementaddeditem.MeasurementType),
                            MeasurementEnum = measurementaddeditem.MeasurementType,
                            Min = (item.Min == -1) ? double.NaN : item.Minimum,
                            Max = (item.Max == -1) ? double.NaN : item.Maximum,
                            StandardDeviation = (item.StdDev == -1) ? "" : item.StandardDeviation.ToString(),
                            Average = (item.Avg == -1) ? double.NaN : (item.Avg == Double.PositiveInfinity ? double.NaN : item.Average),
                            ValueName = (Enumerable.Last(item.MeasurementItems).Unit == string.Empty ? Enumerable.Last(item.MeasurementItems).DisplayName : Enumerable.Last(item.MeasurementItems).DisplayName + " (" + Enumerable.Last(item.MeasurementItems).Unit + ")"),
                            Value = double.IsNaN(Enumerable.Last(item.MeasurementItems).DisplayValue[0]) ? double.NaN : Enumerable.Last(item.MeasurementItems).DisplayValue[0],
                            Color = new SolidColorBrush(graph.GraphColor),
                            BackColor = Common.GetCellBackgroundColor(new SolidColorBrush(graph.GraphColor), new SolidColorBrush(Color.FromRgb(57, 60, 64))),

                            Graphics = new Dictionary<Dictionary<MeasurementItemType, MeasurementItemUI>,
                                   List<MeasurementGraphicItem>> { { new Dictionary<MeasurementItemType, MeasurementItemUI>()                                                                      { { (MeasurementItemType)item.SignalMeasurement.Id,measurementaddeditem.MeasurementType} },
                                    item.Graphics.ToList().Where(m=>m.MeasurementItemType == item.SignalMeasurement.Id ).ToList() } },

                        });

                }


                // When the graph has no measurements left, this template's displayed rows for this
                // measurement are dropped.
                if (graph.Measurements.Count == 0)
                {
                    App.Context.Measurements.DisplayedMeasurements.RemoveAll(m => m.ID == filtersTemplate.Id && m.MeasurementEnum == measurement);
                }
                else
                {
                    foreach (MeasurementDetailModel m in graph.Measurements
                      .Where(m => m.MeasurementEnum == measurementaddeditem.MeasurementType).ToArray())
                    {
                        // Update existing grid measurements with new values

                        var measurements = App.Context.Measurements.DisplayedMeasurements
                            .Where(m1 => m1.MeasurementEnum == m.MeasurementEnum && m1.ID == (m.ID) && m1.MeasurementValueEnum == m.MeasurementValueEnum)
                            .FirstOrDefault();

                        if (measurements != null)
                        {
                            measurements.Value = m.Value;
                            measurements.Max = m.Max;
                            measurements.Min = m.Min;
                            measurements.StandardDeviation = m.StandardDeviation;
                            measurements.Average = m.Average;
                            measurements.Color = m.Color;
                            measurements.BackColor = m.BackColor;
                        }
                        else
                        {
                            if (!m.IsRemoved)
                            {
                                // A new row is added only if its measurement is selected for the
                                // row's own mode.
                                if (MeasurementsModel.SelectedMeasurements.Where(m1 => m1.MeasurementEnum == m.MeasurementEnum && m1.SelectedMode == m.SelectedMode).ToList().Count > 0)
                                {


                                    if (m.StandardDeviation.Equals("-1"))
                                        m.StandardDeviation = "";

                                    App.Context.Measurements.DisplayedMeasurements.Add(m);
                                }
                            }

                        }


                    }
                }


                // Groups are expanded after every refresh here, whether or not a row was added.
                ExpandGridGroups();

            }));

            App.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                LoadingPanel.HideLoadingPanel(MainContext);
            }));

    }
        /// <summary>
        /// Only empties the measurement detail lists of the graph with this ID. Grid rows and
        /// markers are left as they are.
        /// </summary>
        public async void RemoveChannelsFromAnalysis(string ID)
        {

            DSOGen3.Sections.Graph g = App.Context.GraphsCollection.Where(m => m.ID == ID).FirstOrDefault();

            foreach (UCMeasurement mm in g.LstSelectedMeasurements)
            {
                mm.MeasurementDetail.Clear();

            }

        }

    }
}
