/*
 * Shows the displayed measurements in a grouped grid bound to the shared measurements model, and
 * keeps a set of expanded-group keys so expansion can be reapplied after the grid regroups.
 * Removing the selected row first drops the keys of groups that will vanish, then deletes the
 * measurement and raises OnMeasurementRemoved. Theme changes swap the row style and the grid skin.
 * The marker checkboxes hide or redraw the selected measurements on the graphs, and the group and
 * toolbar buttons pass their clicks on to subscribers or the main window. Once the control loads,
 * the visibility of the average, deviation, max and min columns follows the capture mode.
 */
using DSOGen3.Converters;
using DSOGen3.Factory;
using DSOGraphManager;
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.Data;
using Syncfusion.SfSkinManager;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DSOGen3.Sections
{
    /// <summary>
    ///     Interaction logic for FooterPanel.xaml
    /// </summary>
    public partial class FooterPanel : IMLVisual
    {
        #region Private Members

        /// <summary>
        /// Holds a top-level group's key on its own, or a sub-group's key as the parent key
        /// followed directly by its own key; for example, parent "S1" and sub-group "Rise" are
        /// stored as "S1Rise".
        /// </summary>
        private readonly HashSet<string> _expandedGroups = new HashSet<string>();
        /// <summary>
        /// Set to true when an uncheck event comes from a filter toggle button; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool FilterPopupInAction = false;
        #endregion

        #region constructor

        /// <summary>
        /// </summary>
        public FooterPanel()
        {
            InitializeComponent();

            // With the control as its own DataContext, XAML bindings that name no source resolve
            // against properties here, such as CurrentTheme and RowStyleSelector.
            DataContext = this;
            // The grid reads the same DisplayedMeasurements collection that the remove handler
            // edits.
            measurementsGrid.SetBinding(SfDataGrid.ItemsSourceProperty,
                new Binding("DisplayedMeasurements") { Source = App.Context.Measurements });
        }

        private void MeasurementsGrid_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        #endregion

        private void MeasurementsGrid_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

       

        /// <summary>
        /// Reads UserSettingsData through MainController at load time, so that chain must already
        /// exist when the control loads; a single converter instance serves all four column
        /// bindings.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetBinding(IsEnabledProperty,
                new Binding("IsMeasurementsRecordsEnabled") { Source = App.Context.Controls });


            var converter = new SelectedModeToVIsibilityConverter();
            BindingOperations.SetBinding(MeasurementAvg, GridColumnBase.IsHiddenProperty,
                new Binding("CaptureMode")
            {
                Source = MainController.GetMainController.DevicePropertiesPanelObj.Config.UserSettingsData,
                Converter = converter
            });
            BindingOperations.SetBinding(MeasurementStDev, GridColumnBase.IsHiddenProperty,
               new Binding("CaptureMode")
               {
                   Source = MainController.GetMainController.DevicePropertiesPanelObj.Config.UserSettingsData,
                   Converter = converter
               });
            BindingOperations.SetBinding(MeasurementMax, GridColumnBase.IsHiddenProperty,
               new Binding("CaptureMode")
               {
                   Source = MainController.GetMainController.DevicePropertiesPanelObj.Config.UserSettingsData,
                   Converter = converter
               });
            BindingOperations.SetBinding(MeasurementMin, GridColumnBase.IsHiddenProperty,
             new Binding("CaptureMode")
             {
                 Source = MainController.GetMainController.DevicePropertiesPanelObj.Config.UserSettingsData,
                 Converter = converter
             });
        }

        #region Events/Delegates

        /// <summary>
        /// </summary>
        /// <param name="myObject"></param>
        /// <param name="myArgs"></param>
        public delegate void GroupByHandler(object myObject, RoutedEventArgs myArgs);

        /// <summary>
        /// </summary>
        public event GroupByHandler OnClickGroupSignal;

        /// <summary>
        /// </summary>
        public event GroupByHandler OnClickGroupMeas;

        #endregion

        /// <summary>
        /// </summary>
        public delegate void OnMeasurementRemovedEventHandler(object sender, MeasurementDetailModel mesInfo);

        /// <summary>
        /// </summary>
        public event OnMeasurementRemovedEventHandler OnMeasurementRemoved;

        /// <summary>
        /// </summary>
        public HashSet<string> ExpandedGroups
        {
            get { return _expandedGroups; }
        }

        /// <summary>
        /// </summary>
        public string Title => "Meauerment";

        /// <summary>
        /// </summary>
        public string Tooltip => "";

        /// <summary>
        /// </summary>
        public string URL => "";

        /// <summary>
        /// </summary>
        public bool CanClose => true;

        /// <summary>
        /// </summary>
        public bool HasChanged => true;

        #region Dependency Properties

        /// <summary>
        /// </summary>
        public string CurrentTheme
        {
            get => (string)GetValue(CurrentThemeProperty);
            set => SetValue(CurrentThemeProperty, value);
        }

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty CurrentThemeProperty =
            DependencyProperty.Register("CurrentTheme", typeof(string), typeof(FooterPanel),
                new PropertyMetadata(@"Dark"));
        /// <summary>
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(MeasurementsModel), typeof(FooterPanel),
                new PropertyMetadata()
                {
                    DefaultValue = new MeasurementsModel()
                });

        /// <summary>
        /// </summary>
        public Style RowStyleSelector
        {
            get { return (Style)GetValue(RowStyleSelectorProperty); }
            set { SetValue(RowStyleSelectorProperty, value); }
        }

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty RowStyleSelectorProperty =
            DependencyProperty.Register("RowStyleSelector", typeof(Style), typeof(FooterPanel));

        #endregion

        /// <summary>
        /// Does nothing when no row is selected or the selection is not a MeasurementDetailModel. A
        /// sub-group whose only unfiltered record is this measurement will disappear, so its
        /// composite key is removed; if it is also its parent's only sub-group, the parent key is
        /// removed too. For example, group "S1" holding only sub-group "Rise" with just this item
        /// loses both "S1Rise" and "S1".
        /// </summary>
        private void btnRemove_OnActionTriggered(object sender, EventArgs e)
        {
            // find the measurement by SelectedItem
            if (measurementsGrid.SelectedItem is MeasurementDetailModel mesInfo)
            {
                // if all measurement has been removed for the signal, remove group stat from expaneded grp
                if (measurementsGrid.View.Groups != null)
                {
                    foreach (Group grp in measurementsGrid.View.Groups)
                    {
                        foreach (Group subGroup in grp.Groups)
                        {
                            // Assumes every sub-group's Details is a GroupRecordEntry whose
                            // records are MeasurementDetailModel, or the casts throw. Counting
                            // unfiltered records means rows hidden by a filter still keep the
                            // group alive.
                            if (((GroupRecordEntry)subGroup.Details).UnfilteredRecords.Count == 1 &&
                                ((MeasurementDetailModel)((GroupRecordEntry)subGroup.Details).UnfilteredRecords[0]).Equals(mesInfo))
                            {
                                ExpandedGroups.Remove(grp.Key.ToString() + subGroup.Key.ToString());
                                if (grp.Groups.Count == 1)
                                {
                                    ExpandedGroups.Remove(grp.Key.ToString());
                                }
                            }
                        }
                    }
                }
                // Removal comes after the group scan because the scan needs the groups that still
                // contain this measurement.
                App.Context.Measurements.DisplayedMeasurements.Remove(mesInfo);

                OnMeasurementRemoved?.Invoke(sender, mesInfo);
            }

        }
        private void measurementsGrid_GroupCollapsing(object sender, GroupChangingEventArgs e)
        {
        }

        private void btnSigFiGrp_OnClick(object sender, RoutedEventArgs e)
        {

            // A subscriber must be attached before the click; with none, invoking the event throws
            // NullReferenceException.
            OnClickGroupSignal(sender, e);

        }

        private void btnMeaGrp_OnClick(object sender, RoutedEventArgs e)
        {

            // The same holds here: this event needs a subscriber, or the call throws
            // NullReferenceException.
            OnClickGroupMeas(sender, e);

        }



        /// <summary>
        /// Builds the key in the same format as the expand handler; a top-level group's parent has
        /// a null Key, so it is stored under its own key alone.
        /// </summary>
        private void measurementsGrid_GroupCollapsed(object sender, GroupChangedEventArgs e)
        {
            ExpandedGroups.Remove(e.Group.Parent.Key is null
              ? e.Group.Key.ToString()
              : e.Group.Parent.Key.ToString() + e.Group.Key);
        }

        private void measurementsGrid_GroupExpanded(object sender, GroupChangedEventArgs e)
        {
            // Records the newly expanded group before the loop below reapplies the whole set.
            ExpandedGroups.Add(e.Group.Parent.Key is null
                    ? e.Group.Key.ToString()
                    : e.Group.Parent.Key.ToString() + e.Group.Key);

            if (measurementsGrid.View.Groups != null)
            {
                // Reapplies the stored state inside BeginInit/EndInit, so the view updates once
                // for the whole batch.
                measurementsGrid.View.BeginInit(true);
                foreach (Group grp in measurementsGrid.View.Groups)
                {
                    // Top-level groups are matched on their raw key; sub-groups are matched on the
                    // parent-plus-child string.
                    grp.IsExpanded = ExpandedGroups.Contains(grp.Key);

                    foreach (Group subGroup in grp.Groups)
                    {
                        subGroup.IsExpanded = ExpandedGroups.Contains(grp.Key.ToString() + subGroup.Key.ToString());
                    }
                }
                measurementsGrid.View.EndInit();
            }
        }

        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            // CurrentTheme comes from the argument, but the row style and the grid skin depend on
            // App.Context.UserSettings.Theme, so the two can differ if the argument does not match
            // the stored setting.
            CurrentTheme = visualStyle.ToString();
            // Dark selects rowStyleDark and Office2019Black; any other theme selects rowStyleLight
            // and Office2019White.
            RowStyleSelector = App.Context.UserSettings.Theme == MLThemes.Themes.Dark
                ? Application.Current.Resources["rowStyleDark"] as Style
                : Application.Current.Resources["rowStyleLight"] as Style;
            SfSkinManager.SetTheme(measurementsGrid, new Theme()
            {
                ThemeName = App.Context.UserSettings.Theme == MLThemes.Themes.Dark
                  ? "Office2019Black"
                  : "Office2019White"
            });
        }

        public void ChangeVisual(DependencyObject obj, string resourcePath)
        {
        }

        private void measurementsGrid_Unchecked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is FilterToggleButton)
            {
                FilterPopupInAction = true;
            }
        }

        private void chkbxHideMarkers_OnCheck(object sender, RoutedEventArgs e)
        {
        
                // Dispatcher.Invoke runs the removal synchronously on the UI thread. Every
                // selected measurement is removed from every graph, whatever signal it belongs to.
                Dispatcher.Invoke(() =>
            {
                foreach (var g in MainController.GetManager().GraphDictObj.Values)
                    foreach (var meas in App.Context.SelectedMeasurements.Keys)
                    {
                        MeasurementsFactory.Remove(meas, g, true);
                    }

            });
        }

        /// <summary>
        /// Redraws only on the graph whose ID matches each item's SignalId; items with no matching
        /// graph or no Graphics are skipped.
        /// </summary>
        private void chkbxHideMarkers_OnUnCheck(object sender, RoutedEventArgs e)
        {

            Dispatcher.Invoke(() =>
            {

                foreach (var selectedMeasurement in App.Context.SelectedMeasurements)
                {
                    foreach (var dataItem in selectedMeasurement.Value)
                    {

                        var graph = MainController.GetManager().GraphDictObj.Values.Where(g => g.ID == dataItem.SignalId).FirstOrDefault();
                        if (graph is not null  && dataItem.Graphics != null)
                        {
                            MeasurementsFactory.Draw(selectedMeasurement.Key, dataItem.Graphics, graph);
                        }
                    }
                }
            });
            
        }
        /// <summary>
        /// Assumes the application's main window is a MainWindow; any other window type makes the
        /// cast throw.
        /// </summary>
        private void btnClearAllMeasurement_OnClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).ClearAllMeasurement();
        }
        private void btnMeaexport_OnClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).ExportAllMeasurement();
        }
    }
}
