/*
 * Handles a click on a measurement entry by opening a small owned dialog where the user picks the
 * signals that measurement applies to, then syncing the shared selection and results collections
 * with what was added and removed. The dialog is either centred on the owner or placed beside the
 * entry's icon, with the icon's position scaled into primary-screen coordinates. If the dialog
 * does not return false, a loading panel is shown while three steps run in order: removed signals
 * are dropped, signals already selected are re-measured or re-emitted from cached values, and
 * added signals are measured with ApplyMeasurement. Result rows go into
 * App.Context.Measurements.DisplayedMeasurements, keyed by measurement type, value type and
 * template id. Finally graph markers are drawn or cleared, grid groups are expanded and the
 * loading panel is hidden.
 */
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DSOGen3.Sections;
using DSOGen3.UserControls.MeasurementSignalSelection;
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Shapes;
using DSOGen3.Factory;
using Syncfusion.Windows.Tools.Controls;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using Microsoft.Win32;
using static DSOGen3.App;
using System.Drawing;
using System.Drawing.Imaging;
using HelpProvider = System.Windows.Forms.HelpProvider;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using MenuItem = System.Windows.Controls.MenuItem;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace DSOGen3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MLChromelessWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Async void event handler. Each await of ApplyMeasurement resumes on the captured UI
        /// context, so the shared collections below are changed from the dispatcher thread. The
        /// sender is expected to be the UCMeasurement that was clicked and is cast without a type
        /// check.
        /// </summary>
        private async void OnMeasurementSelected(object sender, EventArgs e)
        {
            var measurement = sender as UCMeasurement;
            var wnd = new MLChromelessWindow();
            // MeasurementEnum is nullable, but .Value is read here and throughout, so the handler
            // assumes the entry always carries a measurement type.
            MeasurementItemUI? measurementEnum = measurement.MeasurementEnum;
            var uc = new MeasurementSignalSelector(measurementEnum.Value);
            // The fixed 270 by 230 size, the hidden maximise and minimise buttons and the main
            // window as owner make the selector a small tool dialog that stays above the main
            // window while ShowDialog blocks it.
            wnd.Width = 270;
            wnd.Height = 230;
            wnd.ShowMaximiseButton = false;
            wnd.ShowMinimiseButton = false;
            wnd.ShowInTaskbar = false;
            wnd.Owner = Application.Current.MainWindow;
            wnd.WindowStartupLocation = WindowStartupLocation.Manual;
            wnd.Deactivated += Wnd_Deactivated;
            // Finds the monitor that holds the main window from its Win32 handle; the placement
            // branch below depends on whether that monitor is the primary one.
            var mWindow = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);

            // On the primary monitor with a normal-state window, centring on the owner is enough.
            // A maximised window, or one on another monitor, gets manual placement next to the
            // measurement's icon.
            if (mWindow.Primary && WindowState == WindowState.Normal)
            {
                wnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                Point PointOfMainWindow = PointToScreen(new Point(0, 0));
                // convert points of current window to points of primary monitor
                var ScreenWidthPrimary = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                var ScreenHeightPrimary = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;

                // The icon image is looked up by name inside the toggle button's name scope.
                var MeasurementIconButton = measurement.tbtn.FindName("toggleButtonIcon") as System.Windows.Controls.Image;
                var MeasurementIconButtonPoint = MeasurementIconButton.TranslatePoint(new Point(0, 0), null);  // here I used TranslatePoint instead of PointToScreen
                // On the primary monitor the root-relative point from TranslatePoint is used as
                // is; on another monitor the screen point from PointToScreen is used instead.
                var MeasurementIconButtonPointScreen = mWindow.Primary ? MeasurementIconButtonPoint : MeasurementIconButton.PointToScreen(new Point(0, 0));
                // Left is the icon's share of the current monitor's width mapped onto the primary
                // width, plus the icon width so the dialog opens to its right. Example: X = 960 on
                // a 1920-wide monitor with a 2560-wide primary gives 0.5 × 2560 = 1280, plus a
                // 24-wide icon gives 1304.
                wnd.Left = ((MeasurementIconButtonPointScreen.X / mWindow.Bounds.Width) * ScreenWidthPrimary) + (MeasurementIconButton.ActualWidth);
                // Top uses the same height ratio, moved up by one unit so the dialog lines up with
                // the icon's top edge.
                wnd.Top = ((MeasurementIconButtonPointScreen.Y / mWindow.Bounds.Height) * ScreenHeightPrimary) - 1;
            }
            wnd.Content = uc;
            // The current theme is applied before showing so the dialog matches the main window.
            wnd.ChangeVisual(App.Context.UserSettings.Theme);
            // ShowDialog blocks until the selector closes and returns a nullable bool.
            var popupResult = wnd.ShowDialog();
            // Only an explicit false takes this early exit; a null result does not equal false and
            // continues into processing. On exit, the whole measurement entry is removed if the
            // selector reports Done or no signals remain selected for this measurement type.
            if (popupResult == false)
            {
                if (uc.DonePressed || App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Count < 1)
                    LeftPanelMeasurementsObj_OnRemoveMeasurementClick(sender, false);
                return;
            }
            // The Contains check keeps the entry from being registered twice when the same
            // measurement is opened again.
            if (!MeasurementsModel.SelectedMeasurements.Contains(sender as UCMeasurement))
            {
                MeasurementsModel.SelectedMeasurements.Add(sender as UCMeasurement);
            }


            // Invoke is synchronous, so the loading panel is set up before any measurement work
            // starts.
            Dispatcher.Invoke(() =>
            {
                LoadingPanel.LoadingText = "";
                LoadingPanelProperties loadingPanelProperties = new LoadingPanelProperties();
                loadingPanelProperties.BitmapWidth = 130;
                loadingPanelProperties.BitmapHeight = 100;
                loadingPanelProperties.BackgroundOpacity = .1;
                // A dark background at 0.1 opacity dims the content, and the text colour follows
                // the Light or Dark theme.
                loadingPanelProperties.BackgroundBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF393735"));
                loadingPanelProperties.TextBrush = (App.Context.UserSettings.Theme == MLThemes.Themes.Light) ? Brushes.Black : Brushes.White;
                loadingPanelProperties.TextSize = 20;
                LoadingPanel.ShowLoadingPanel(MainContext, loadingPanelProperties);
            }, System.Windows.Threading.DispatcherPriority.Background);

            // Only the clicked measurement type is requested, and every result lookup below
            // indexes the returned dictionary by that same key.
            MeasurementItemUI[] requestedMeasurements = new MeasurementItemUI[] { measurement.MeasurementEnum.Value };

            // New SignalMeasurement entries are collected here and added to the selection in one
            // AddRange after all added signals are processed.
            List<SignalMeasurement> displayedMeasurements = new List<SignalMeasurement>();
            ObservableCollection<MeasurementDetailModel> displayedMeasurementsToDisplay = new ObservableCollection<MeasurementDetailModel>();
            var mC = (sender as UCMeasurement).mC;
            // The mask configuration is null when the entry has no mC. It is passed to
            // ApplyMeasurement and is read for DestructiveMask row names.
            var maskCfg = (mC == null) ? null : mC.maskConfig;
            // Refers to the same collection as App.Context.Measurements.DisplayedMeasurements, so
            // changes made through either name affect the same rows.
            var displaymeasurementss = App.Context.Measurements.DisplayedMeasurements;
            // A capture counts as complete when the phase shifter is off, or when the waveform
            // count equals the slice count. Example: with 8 slices and 5 waveforms taken it is
            // incomplete, nothing is measured, and a message is shown near the end.
            bool isCaptureComplete = App.Context.DSODevice.ConfigurationData.UsePhaseShifter == false || App.Context.Controls.NumberOfWaveforms == App.Context.DSODevice.ConfigurationData.phaseShifterSlices;
            // For each deselected signal, its selection entry and every displayed row for this
            // template id and measurement type are dropped.
            foreach (string signalId in uc.RemovedMeasurements)
            {
                // If no entry has this SignalId, FirstOrDefault returns null and Remove leaves the
                // list unchanged.
                App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Remove(App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Where(sm => sm.SignalId == signalId).FirstOrDefault());
                var filterTemplate = MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(signalId).Content as FiltersTemplate;

                // Iterates a ToList snapshot so rows can be removed from the observable collection
                // without invalidating the enumeration.
                foreach (var m in App.Context.Measurements.DisplayedMeasurements.ToList())
                {
                    if (m.ID == filterTemplate.Id && m.MeasurementEnum == measurement.MeasurementEnum.Value)
                        App.Context.Measurements.DisplayedMeasurements.Remove(m);
                }
            }

            // The refresh pass over signals that were already selected runs only when there is a
            // latest capture and it is complete. A snapshot is iterated because entries are
            // removed inside the loop.
            if (App.Context.LatestSignal != null && isCaptureComplete)
                foreach (var item in App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].ToList())
                {
                    string signalId = item.SignalId;

                    var filterTemplate = MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(signalId).Content as FiltersTemplate;
                    // The position of the template's root in App.Context.FiltersTemplates is
                    // passed to ApplyMeasurement as the index.
                    int index = App.Context.FiltersTemplates.ToList().IndexOf(filterTemplate.FindRootTemplate());

                    // Entries with no stored values, or whose signal is absent from the latest
                    // capture, are moved into AddedMeasurements and out of the selection, so the
                    // added-signal loop re-measures them as new entries.
                    if (item.Values.Count == 0 || App.Context.LatestSignal.FindById(signalId) == null)
                    {
                        uc.AddedMeasurements.Add(item.SignalId);
                        App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Remove(item);
                        continue;
                    }

                    // Entries flagged ValuesNeedUpdate are recomputed from the latest signal; all
                    // others reuse their cached Values and Graphics in the else branch.
                    if (item.ValuesNeedUpdate)
                    {
                        var signal = App.Context.LatestSignal.FindById(signalId);

                        Dictionary<MeasurementItemUI, MeasurementResult> results;

                        // In this pass either failure silently drops the entry from the selection.
                        // The added-signal loop below shows a message instead.
                        try
                        {
                            results = await ApplyMeasurement(filterTemplate, requestedMeasurements,
                                                             App.Context.UserSettings.Mode,
                                                             App.Context.DSODevice.ConfigurationData,
                                                             signal, index, maskCfg);
                        }
                        catch (MeasurementCalculationFailed)
                        {
                            App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Remove(item);
                            continue;
                        }
                        catch (PatternLockFailed)
                        {
                            App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Remove(item);
                            continue;
                        }

                        {
                            // Each value type in the result becomes one MeasurementItemTypeValue
                            // built from the first element only. Max and Min are seeded from
                            // DisplayValue[0], while StandardDeviation and Average are seeded from
                            // Value[0].
                            foreach (var miResult in results[measurement.MeasurementEnum.Value].ItemsValues)
                            {
                                MeasurementItemTypeValue newMIT = new MeasurementItemTypeValue()
                                {
                                    Value = miResult.Value.Value[0],
                                    DisplayValue = miResult.Value.DisplayValue[0],
                                    Max = miResult.Value.DisplayValue[0],
                                    Min = miResult.Value.DisplayValue[0],
                                    StandardDeviation = miResult.Value.Value[0],
                                    Average = miResult.Value.Value[0],
                                    Unit = miResult.Value.Unit,
                                    DisplayName = miResult.Value.DisplayName
                                };
                                // The first result for a key becomes the stored entry, and each
                                // result is appended to that entry's ValuesHistory as a copy.
                                if (!item.Values.ContainsKey(miResult.Key))
                                {
                                    item.Values.Add(miResult.Key, newMIT);
                                }

                                // The history gains one copy on every refresh, so its length
                                // counts how many times this value type has been measured for the
                                // entry.
                                item.Values[miResult.Key].ValuesHistory.Add(new MeasurementItemTypeValue(newMIT));

                                // Min, Max, StandardDeviation and Average come from the stored
                                // entry, not the new result, so they keep whatever the
                                // first-stored entry holds. Value is DisplayValue[0] rounded to 3
                                // decimals. ValueName adds the unit in parentheses only when it is
                                // not blank, for example "Rise" with "ns" gives "Rise (ns)".
                                // DestructiveMask names append the mask type with underscores
                                // turned into spaces.
                                var measurementDetails = new MeasurementDetailModel()
                                {
                                    SignalName = filterTemplate.FullPathName,
                                    ID = filterTemplate.Id,
                                    MeasurementName = (measurement.MeasurementEnum.Value != MeasurementItemUI.DestructiveMask)
                                                        ? measurement.MeasurementEnum.Value.AsString()
                                                        : measurement.MeasurementEnum.Value.AsString() + maskCfg.MaskType.ToString().Replace('_', ' '),
                                    MeasurementEnum = measurement.MeasurementEnum.Value,
                                    MeasurementValueEnum = miResult.Key,
                                    Min = item.Values[miResult.Key].Min,
                                    Max = item.Values[miResult.Key].Max,
                                    StandardDeviation = item.Values[miResult.Key].StandardDeviation.ToString("E3"),
                                    Average = item.Values[miResult.Key].Average.ToString("E3"),
                                    ValueName = (miResult.Value.Unit.Trim() == string.Empty ? miResult.Value.DisplayName : miResult.Value.DisplayName + " (" + miResult.Value.Unit + ")"),
                                    Value = Math.Round(miResult.Value.DisplayValue[0], 3),
                                    Color = new SolidColorBrush(((System.Windows.Media.SolidColorBrush)filterTemplate.FilterParameters.Color).Color),
                                    BackColor = Common.GetCellBackgroundColor(new SolidColorBrush(((System.Windows.Media.SolidColorBrush)filterTemplate.FilterParameters.Color).Color), new SolidColorBrush(System.Windows.Media.Color.FromRgb(57, 60, 64))),
                                    Graphics = new Dictionary<Dictionary<MeasurementItemType, MeasurementItemUI>, List<MeasurementGraphicItem>>()
                                    {
                                        { new Dictionary<MeasurementItemType, MeasurementItemUI>() { { miResult.Key, measurement.MeasurementEnum.Value } }, results[measurement.MeasurementEnum.Value].Graphics.ToList() }
                                    },
                                    SelectedMode = App.Context.UserSettings.Mode,
                                };
                                displayedMeasurementsToDisplay.Add(measurementDetails);

                                // An existing row is matched by measurement type, value type and
                                // template id. A match is updated in place so the bound grid row
                                // keeps its identity, but its name, value name and graphics are
                                // left as they were. With no match the new row is appended.
                                MeasurementDetailModel md = displaymeasurementss.Where(m => m.MeasurementEnum == measurementDetails.MeasurementEnum
                                                                                             && m.MeasurementValueEnum == miResult.Key
                                                                                             && m.ID == measurementDetails.ID).FirstOrDefault();
                                if (md != null)
                                {
                                    int ind = displaymeasurementss.IndexOf(md);
                                    displaymeasurementss[ind].Value = measurementDetails.Value;
                                    displaymeasurementss[ind].Min = measurementDetails.Min;
                                    displaymeasurementss[ind].Max = measurementDetails.Max;
                                    displaymeasurementss[ind].StandardDeviation = measurementDetails.StandardDeviation;
                                    displaymeasurementss[ind].Average = measurementDetails.Average;
                                    displaymeasurementss[ind].Color = measurementDetails.Color;
                                    displaymeasurementss[ind].BackColor = measurementDetails.BackColor;
                                }
                                else
                                    displaymeasurementss.Add(measurementDetails);
                            }

                            // The graphics are stored on the entry for marker drawing, and
                            // clearing the flag lets the next reopen reuse the cached values
                            // without recomputing.
                            item.Graphics = results[measurement.MeasurementEnum.Value].Graphics;
                            item.ValuesNeedUpdate = false;
                        }
                    }
                    else
                    {
                        // The cached path rebuilds rows from the stored values. Here DisplayValue
                        // is a single number rather than the array used in fresh results.
                        foreach (var miResult in item.Values)
                        {
                            var measurementDetails = new MeasurementDetailModel()
                            {
                                SignalName = filterTemplate.FullPathName,
                                ID = filterTemplate.Id,
                                MeasurementName = (measurement.MeasurementEnum.Value != MeasurementItemUI.DestructiveMask)
                                                    ? measurement.MeasurementEnum.Value.AsString()
                                                    : measurement.MeasurementEnum.Value.AsString() + maskCfg.MaskType.ToString().Replace('_', ' '),
                                MeasurementEnum = measurement.MeasurementEnum.Value,
                                MeasurementValueEnum = miResult.Key,
                                Min = miResult.Value.Min,
                                Max = miResult.Value.Max,
                                StandardDeviation = miResult.Value.StandardDeviation.ToString("E3"),
                                Average = miResult.Value.Average.ToString("E3"),
                                ValueName = (miResult.Value.Unit.Trim() == string.Empty ? miResult.Value.DisplayName : miResult.Value.DisplayName + " (" + miResult.Value.Unit + ")"),
                                Value = Math.Round(miResult.Value.DisplayValue, 3),
                                Color = new SolidColorBrush(((SolidColorBrush)filterTemplate.FilterParameters.Color).Color),
                                BackColor = Common.GetCellBackgroundColor(new SolidColorBrush(((System.Windows.Media.SolidColorBrush)filterTemplate.FilterParameters.Color).Color), new SolidColorBrush(Color.FromRgb(57, 60, 64))),
                                Graphics = new Dictionary<Dictionary<MeasurementItemType, MeasurementItemUI>, List<MeasurementGraphicItem>>()
                                {
                                    {
                                        new Dictionary<MeasurementItemType, MeasurementItemUI> { { miResult.Key, measurement.MeasurementEnum.Value } },
                                        item.Graphics.ToList()
                                    }
                                },
                                SelectedMode = App.Context.UserSettings.Mode,
                            };
                            displayedMeasurementsToDisplay.Add(measurementDetails);

                            MeasurementDetailModel md = displaymeasurementss.Where(m => m.MeasurementEnum == measurementDetails.MeasurementEnum && m.MeasurementValueEnum == miResult.Key && m.ID == measurementDetails.ID).FirstOrDefault();
                            if (md != null)
                            {
                                int ind = displaymeasurementss.IndexOf(md);
                                displaymeasurementss[ind].Value = measurementDetails.Value;
                                displaymeasurementss[ind].Min = measurementDetails.Min;
                                displaymeasurementss[ind].Max = measurementDetails.Max;
                                displaymeasurementss[ind].StandardDeviation = measurementDetails.StandardDeviation;
                                displaymeasurementss[ind].Average = measurementDetails.Average;
                                displaymeasurementss[ind].Color = measurementDetails.Color;
                                displaymeasurementss[ind].BackColor = measurementDetails.BackColor;
                            }
                            else
                                displaymeasurementss.Add(measurementDetails);
                        }
                    }
                }

            // Snapshot of the ids to add, including those the refresh pass moved here after
            // finding them empty or missing.
            List<string> measurementAddedCopy = uc.AddedMeasurements.ToList();
            foreach (string signalId in measurementAddedCopy)
            {
                var filterTemplate = MainController.FiltersTemplateTreeView.tvFiltersTemplates.FindByFilterTemplateID(signalId).Content as FiltersTemplate;
                int index = App.Context.FiltersTemplates.ToList().IndexOf(filterTemplate.FindRootTemplate());

                // A SignalMeasurement is created for every added id, even if nothing gets
                // measured. Such an entry joins the selection with no values, and the refresh pass
                // on a later run moves it back here for another attempt.
                SignalMeasurement signalMeasurement = new SignalMeasurement();
                signalMeasurement.SignalId = signalId;
                signalMeasurement.Mode = App.Context.UserSettings.Mode;
                // A signal is measured only if it is in the latest capture and either has no graph
                // or its graph has a device signal.
                Graph graph = MainController.GraphDictObj.Values.Where(g => g.ID == signalId).FirstOrDefault();

                if (App.Context.LatestSignal != null && isCaptureComplete)
                {
                    var signal = App.Context.LatestSignal.FindById(signalId);

                    if (signal != null && (graph == null || graph.DeviceSignal != null))
                    {
                        Dictionary<MeasurementItemUI, MeasurementResult> results;

                        try
                        {
                            results = await ApplyMeasurement(filterTemplate, requestedMeasurements,
                                                             App.Context.UserSettings.Mode,
                                                             App.Context.DSODevice.ConfigurationData,
                                                             signal, index, maskCfg);
                        }
                        catch (MeasurementCalculationFailed ex)
                        {
                            // Failure messages appear only in single capture mode. The continue
                            // also skips adding the entry, so a failed signal does not join the
                            // selection.
                            if (App.Context.UserSettings.CaptureMode == CaptureModes.Single)
                                ML.MLMsgBox.Show("Measurement Failed", ex.Message + "\nTarget Signal: " + filterTemplate.Name);

                            continue;
                        }
                        catch (PatternLockFailed ex)
                        {
                            if (App.Context.UserSettings.CaptureMode == CaptureModes.Single)
                                ML.MLMsgBox.Show("Measurement Failed", ex.Message + "\nTarget Signal: " + filterTemplate.Name);
                            continue;
                        }

                        {
                            foreach (var miResult in results[measurement.MeasurementEnum.Value].ItemsValues)
                            {
                                MeasurementItemTypeValue newMIT = new MeasurementItemTypeValue()
                                {
                                    Value = miResult.Value.Value[0],
                                    DisplayValue = miResult.Value.DisplayValue[0],
                                    Max = miResult.Value.DisplayValue[0],
                                    Min = miResult.Value.DisplayValue[0],
                                    StandardDeviation = miResult.Value.Value[0],
                                    Average = miResult.Value.Value[0],
                                    Unit = miResult.Value.Unit,
                                    DisplayName = miResult.Value.DisplayName
                                };
                                // Follows the same first-result-wins storage and per-measurement
                                // history as the refresh pass.
                                if (!signalMeasurement.Values.ContainsKey(miResult.Key))
                                {
                                    signalMeasurement.Values.Add(miResult.Key, newMIT);
                                }

                                signalMeasurement.Values[miResult.Key].ValuesHistory.Add(new MeasurementItemTypeValue(newMIT));

                                // Here the statistics come straight from newMIT, since this entry
                                // has just been created and holds only this result.
                                MeasurementDetailModel measurementDetails = new MeasurementDetailModel()
                                {
                                    SignalName = filterTemplate.FullPathName,
                                    ID = filterTemplate.Id,
                                    MeasurementName = (measurement.MeasurementEnum.Value != MeasurementItemUI.DestructiveMask)
                                                        ? measurement.MeasurementEnum.Value.AsString()
                                                        : measurement.MeasurementEnum.Value.AsString() + maskCfg.MaskType.ToString().Replace('_', ' '),
                                    MeasurementEnum = measurement.MeasurementEnum.Value,
                                    MeasurementValueEnum = miResult.Key,
                                    Min = newMIT.Min,
                                    Max = newMIT.Max,
                                    StandardDeviation = newMIT.StandardDeviation.ToString("E3"),
                                    Average = newMIT.Average.ToString("E3"),
                                    ValueName = (miResult.Value.Unit.Trim() == string.Empty ? miResult.Value.DisplayName : miResult.Value.DisplayName + " (" + miResult.Value.Unit + ")"),
                                    Value = Math.Round(miResult.Value.DisplayValue[0], 3),
                                    Color = new SolidColorBrush(((SolidColorBrush)filterTemplate.FilterParameters.Color).Color),
                                    BackColor = Common.GetCellBackgroundColor(new SolidColorBrush(((System.Windows.Media.SolidColorBrush)filterTemplate.FilterParameters.Color).Color), new SolidColorBrush(Color.FromRgb(57, 60, 64))),
                                    Graphics = new Dictionary<Dictionary<MeasurementItemType, MeasurementItemUI>, List<MeasurementGraphicItem>>()
                                    {
                                        {
                                            new Dictionary<MeasurementItemType, MeasurementItemUI> { { miResult.Key, measurement.MeasurementEnum.Value } },
                                            results[measurement.MeasurementEnum.Value].Graphics.ToList()
                                        }
                                    },
                                    SelectedMode = App.Context.UserSettings.Mode,
                                };
                                displayedMeasurementsToDisplay.Add(measurementDetails);
                                // Rows for newly added signals are appended without looking for an
                                // existing row, unlike the refresh pass.
                                App.Context.Measurements.DisplayedMeasurements.Add(measurementDetails);
                            }

                            // Keeps the graphics for marker drawing and marks the new entry as
                            // current.
                            signalMeasurement.Graphics = results[measurement.MeasurementEnum.Value].Graphics;
                            signalMeasurement.ValuesNeedUpdate = false;
                        }
                    }

                }

                // Reached for measured entries and for entries skipped because no complete capture
                // or matching signal was available.
                displayedMeasurements.Add(signalMeasurement);
            }



            if (displayedMeasurements.Count > 0)
            {
                App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].AddRange(displayedMeasurements);
            }

            // A measurement left with no selected signals is removed from the panel entirely.
            if (App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Count < 1)
            {
                LeftPanelMeasurementsObj_OnRemoveMeasurementClick(sender, false);

            }

            var sorted = App.Context.Measurements.DisplayedMeasurements.OrderBy(m => m.SignalName);

            // Markers are drawn or cleared only while the hide-markers checkbox is unchecked.
            if (MainController.FooterPanelObj.chkbxHideMarkers.IsChecked == false)
            {
                foreach (var ID in uc.AddedMeasurements)
                {
                    Graph graph = MainController.GraphDictObj.Values.Where(g => g.ID == ID).FirstOrDefault();
                    if (graph != null)
                    {
                        // Marker graphics come from the selection entry, so entries that were
                        // never measured have no Graphics and are skipped.
                        var m = App.Context.SelectedMeasurements[measurement.MeasurementEnum.Value].Where(sm => sm.SignalId == ID).FirstOrDefault();
                        if (m != null && m.Graphics != null)
                            MeasurementsFactory.Draw(measurement.MeasurementEnum.Value, m.Graphics, graph);
                    }
                }

                foreach (var ID in uc.RemovedMeasurements)
                {
                    Graph graph = MainController.GraphDictObj.Values.Where(g => g.ID == ID).FirstOrDefault();
                    if (graph != null)
                    {
                        MeasurementsFactory.Remove(measurement.MeasurementEnum.Value, graph, true);
                    }
                }
            }

            // Grid groups are expanded only when signals were added, so the new rows are visible.
            if (uc.AddedMeasurements.Count > 0)
                ExpandGridGroups();

            // A capture exists but is incomplete, so the selection is kept and the user is told
            // why no values appeared.
            if (App.Context.LatestSignal != null && isCaptureComplete == false)
                MLMsgBox.Show("Measurement selected but not applied until you take a complete capture!");

            // Hiding the loading panel at Background priority lets pending higher-priority UI
            // updates from the changes above run first.
            await Dispatcher.InvokeAsync(() =>
            {
                LoadingPanel.HideLoadingPanel(MainContext);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
