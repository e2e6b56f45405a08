/*
 * Applies one measurement to one signal and mirrors its results into the shared table of displayed
 * measurements. ApplyMeasurement either recalculates through its array-taking overload, when
 * updateValues is true, and folds the new values into the signal's stored entry and value history,
 * or it re-shows the stored values unchanged. Both paths feed rows through the local
 * AddOrUpdateDetails, which updates a matching row in place or appends a new one. Markers are then
 * drawn on the signal's graph unless hidden, and the measurement is dropped from the left panel
 * once no signal entries remain for it.
 */
using DSOGen3.Factory;
using DSOGen3.Sections;
using Syncfusion.SfSkinManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Fenlato.DSO.DotNet.SystemFramework;
using System.Threading.Tasks;
using ML;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace DSOGen3
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Requires an entry for this measurement and signal in App.Context.SelectedMeasurements,
        /// because First at the lookup below throws otherwise. Calculation failures of the two
        /// handled kinds remove that entry and its rows and return early; any other exception from
        /// the calculation propagates to the caller.
        /// </summary>
        public async Task ApplyMeasurement(FiltersTemplate filtersTemplate, MeasurementItemUI measurement, bool updateValues = false)
        {
            // The calculation overload takes an array, so the single measurement is wrapped here.
            var measurements = new List<MeasurementItemUI>() { measurement };

            // In single capture mode the layout is flushed before measurement state is read;
            // Invoke blocks until the background-priority work has run.
            if (userSettingsData.CaptureMode == CaptureModes.Single)
                Dispatcher.Invoke(() => UpdateLayout(), DispatcherPriority.Background);

            SignalData signalData = App.Context.LatestSignal.FindById(filtersTemplate.Id);
            var displayedMeasurements = App.Context.Measurements.DisplayedMeasurements;
            // The stored entry for this measurement on this signal; its Values and Graphics are
            // both read and updated below.
            var signalMeasurement = App.Context.SelectedMeasurements[measurement].Where(s => s.SignalId == filtersTemplate.Id).First();
            // Null when the measurement isn't selected in the panel or has no mask configuration;
            // it is only used by the calculation and by the Mask name branch.
            MaskConfig maskConfig = MeasurementsModel.SelectedMeasurements.Where(m => m.MeasurementEnum == measurement).FirstOrDefault()?.mC?.maskConfig;
            // Position of this signal's root template among all templates, passed to the
            // calculation; IndexOf gives -1 if the root isn't in the list.
            int rootIndex = App.Context.FiltersTemplates.ToList().IndexOf(filtersTemplate.FindRootTemplate());

            // Builds a table row for one value type of this measurement on this signal. It reads
            // statistics from signalMeasurement.Values[key], so key must already be present there;
            // the update path adds it before calling.
            void AddOrUpdateDetails(MeasurementItemType key, string unit, string displayName, double displayValue, IEnumerable<MeasurementGraphicItem> graphics)
            {
                var measurementDetails = new MeasurementDetailModel()
                {
                    SignalName = filtersTemplate.FullPathName,
                    ID = filtersTemplate.Id
                };
                // For Mask, the mask type name is appended with underscores shown as spaces, so a
                // type named A_B appears as A B.
                measurementDetails.MeasurementName = measurement != MeasurementItemUI.Mask
                    ? UIHelpers.AsString(measurement)
                    : UIHelpers.AsString(measurement) + maskConfig.MaskType.ToString().Replace('_', ' ');
                measurementDetails.MeasurementEnum = measurement;
                measurementDetails.MeasurementValueEnum = key;
                measurementDetails.Min = signalMeasurement.Values[key].Min;
                measurementDetails.Max = signalMeasurement.Values[key].Max;
                // Statistics are shown in scientific notation with three decimals; for example
                // 1234.5 becomes 1.235E+003.
                measurementDetails.StandardDeviation = signalMeasurement.Values[key].StandardDeviation.ToString("E3");
                measurementDetails.Average = signalMeasurement.Values[key].Average.ToString("E3");
                // A blank or whitespace unit leaves just the display name; otherwise a name Freq
                // and unit Hz give Freq (Hz).
                measurementDetails.ValueName = unit.Trim() == string.Empty ? displayName : displayName + " (" + unit + ")";
                // Rounded to three decimals; for example 0.123456 becomes 0.123.
                measurementDetails.Value = Math.Round(displayValue, 3);

                // The signal brush is cast to SolidColorBrush, so a brush of any other kind throws
                // here; new brushes are built from its colour.
                var signalColor = ((SolidColorBrush)filtersTemplate.FilterParameters.Color).Color;
                measurementDetails.Color = new SolidColorBrush(signalColor);
                // The cell background is derived from the signal colour against the fixed dark
                // grey RGB 57, 60, 64.
                measurementDetails.BackColor = Common.GetCellBackgroundColor(new SolidColorBrush(signalColor), new SolidColorBrush(Color.FromRgb(57, 60, 64)));
                // Graphics are keyed by a one-entry map pairing this value type with its
                // measurement.
                measurementDetails.Graphics = new Dictionary<Dictionary<MeasurementItemType, MeasurementItemUI>, List<MeasurementGraphicItem>>()
                {
                    { new Dictionary<MeasurementItemType, MeasurementItemUI>() { { key, measurement } }, graphics.ToList() }
                };
                measurementDetails.SelectedMode = App.Context.UserSettings.Mode;

                // A row counts as the same only when the measurement, the value type and the
                // signal ID all match.
                var existing = displayedMeasurements.Where(m => m.MeasurementEnum == measurementDetails.MeasurementEnum && m.MeasurementValueEnum == key && m.ID == measurementDetails.ID).FirstOrDefault();
                if (existing != null)
                {
                    // Only values and colours are refreshed on the existing row; its names,
                    // Graphics and SelectedMode keep what they were given when it was added.
                    int index = displayedMeasurements.IndexOf(existing);
                    displayedMeasurements[index].Value = measurementDetails.Value;
                    displayedMeasurements[index].Min = measurementDetails.Min;
                    displayedMeasurements[index].Max = measurementDetails.Max;
                    displayedMeasurements[index].StandardDeviation = measurementDetails.StandardDeviation;
                    displayedMeasurements[index].Average = measurementDetails.Average;
                    displayedMeasurements[index].Color = measurementDetails.Color;
                    displayedMeasurements[index].BackColor = measurementDetails.BackColor;
                }
                else
                {
                    displayedMeasurements.Add(measurementDetails);
                }
            }

            if (updateValues)
            {
                Dictionary<MeasurementItemUI, MeasurementResult> results = null;
                try
                {
                    results = await ApplyMeasurement(filtersTemplate, measurements.ToArray(), App.Context.UserSettings.Mode, App.Context.DSODevice.ConfigurationData, signalData, rootIndex, maskConfig);
                }
                catch (Exception ex) when (ex is MeasurementCalculationFailed || ex is PatternLockFailed)
                {
                    // On these two failure types the measurement is withdrawn from this signal,
                    // both from the stored selection and from the table.
                    await Dispatcher.InvokeAsync(() => UpdateLayout(), DispatcherPriority.Background);

                    App.Context.SelectedMeasurements[measurement].Remove(signalMeasurement);

                    // Iterates once per row of a snapshot, each time removing one row that still
                    // matches this measurement and signal, so every matching row is gone by the
                    // end.
                    foreach (var _ in displayedMeasurements.ToList())
                    {
                        var detail = displayedMeasurements.Where(m => m.MeasurementEnum == measurement && m.ID == filtersTemplate.Id).FirstOrDefault();
                        displayedMeasurements.Remove(detail);
                    }

                    // Logging runs on the thread pool and is awaited; the return skips marker
                    // drawing and the panel check below.
                    await Task.Run(() => MLFrameWork.Logger.Error(ex.Message));
                    return;
                }

                if (results != null)
                {
                    // Each value type in the result becomes a new entry, or updates an existing
                    // one, in the signal's stored values.
                    foreach (var measItemType in results[measurement].ItemsValues)
                    {
                        // Only the first element of each Value and DisplayValue array is used. Min
                        // and Max are seeded from the display value, while StandardDeviation and
                        // Average are seeded from the raw value.
                        var itemValue = new MeasurementItemTypeValue()
                        {
                            Value = measItemType.Value.Value[0],
                            DisplayValue = measItemType.Value.DisplayValue[0],
                            Max = measItemType.Value.DisplayValue[0],
                            Min = measItemType.Value.DisplayValue[0],
                            StandardDeviation = measItemType.Value.Value[0],
                            Average = measItemType.Value.Value[0],
                            Unit = measItemType.Value.Unit,
                            DisplayName = measItemType.Value.DisplayName
                        };
                        // A separate instance goes into the history, so it is not the same object
                        // as the stored entry that later updates overwrite.
                        var historyValue = new MeasurementItemTypeValue(itemValue);

                        // Only Value, DisplayValue, Unit and DisplayName are overwritten on an
                        // existing entry; its Min, Max, StandardDeviation and Average are updated
                        // by its ValuesHistory handler when the history value is added below.
                        if (!signalMeasurement.Values.ContainsKey(measItemType.Key))
                        {
                            signalMeasurement.Values.Add(measItemType.Key, itemValue);
                        }
                        else
                        {
                            signalMeasurement.Values[measItemType.Key].Value = itemValue.Value;
                            signalMeasurement.Values[measItemType.Key].DisplayValue = itemValue.DisplayValue;
                            signalMeasurement.Values[measItemType.Key].Unit = itemValue.Unit;
                            signalMeasurement.Values[measItemType.Key].DisplayName = itemValue.DisplayName;
                        }
                        signalMeasurement.Values[measItemType.Key].ValuesHistory.Add(historyValue);

                        AddOrUpdateDetails(measItemType.Key, measItemType.Value.Unit, measItemType.Value.DisplayName, measItemType.Value.DisplayValue[0], results[measurement].Graphics);
                    }
                    // Stored after the loop so that marker drawing below and later calls without
                    // recalculation use the latest graphics.
                    signalMeasurement.Graphics = results[measurement].Graphics;
                }
            }
            else
            {
                // Without recalculation, rows are rebuilt from the stored values and graphics of
                // this signal entry.
                foreach (var pair in signalMeasurement.Values)
                {
                    AddOrUpdateDetails(pair.Key, pair.Value.Unit, pair.Value.DisplayName, pair.Value.DisplayValue, signalMeasurement.Graphics);
                }
            }

            // Markers are drawn only while the footer's hide-markers box is unchecked.
            if (!MainController.FooterPanelObj.chkbxHideMarkers.IsChecked)
            {
                // The graph is matched by signal ID; nothing is drawn if no graph has that ID or
                // no graphics are stored.
                Graph graph = MainController.GraphDictObj.Values.Where(g => g.ID == filtersTemplate.Id).FirstOrDefault();
                if (graph != null && signalMeasurement.Graphics != null)
                {
                    MeasurementsFactory.Draw(measurement, signalMeasurement.Graphics, graph);
                }
                await Dispatcher.InvokeAsync(() => UpdateLayout(), DispatcherPriority.Background);
            }

            // When no signal entry remains for this measurement, it is removed from the left panel
            // through the same handler used by its remove click, passing false.
            if (App.Context.SelectedMeasurements[measurement].Count < 1)
            {
                UCMeasurement ucMeasurement = MeasurementsModel.SelectedMeasurements.Where(m => m.MeasurementEnum == measurement).FirstOrDefault();
                if (ucMeasurement != null)
                {
                    LeftPanelMeasurementsObj_OnRemoveMeasurementClick(ucMeasurement, false);
                }
            }
        }
    }
}
