/*
 * Builds and shows a side panel of measurement tiles (UCMeasurement), picking which tiles appear
 * from the acquisition mode, colour theme and signal coding held in the shared user settings. The
 * constructor creates every tile list for both themes. It wires each tile's click and hover events
 * to private relays and puts two grids into a tab control for the eye mode's time and amplitude
 * views. A change to Mode, SignalCoding, IsEyeTimeMeasurementsDisplayed or Theme leads to
 * ReBindGrid. The first time ReBindGrid runs with a connected device it appends device-dependent
 * amplitude tiles once; every call then clears one grid and refills it with the matching tiles.
 * Tile clicks leave through the panel's public events, and on load two bindings tie the panel's
 * enabled state and a covering border to other controls.
 */
using DSOGen3.Sections;
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for LeftPanelMeasurements.xaml
    /// </summary>
    public partial class LeftPanelMeasurements : UserControl
    {
        /// <summary>
        /// Shared settings object read by every rebind. Its PropertyChanged event drives all of the
        /// panel's refreshes, so code that changes the mode, theme, coding or tab flag elsewhere
        /// refreshes this panel without calling it directly.
        /// </summary>
        private UserSettings userSettingsData;
        /// <summary>
        /// Assigned only in UserControl_Loaded, so it stays null until the control has loaded and
        /// must not be used from the constructor.
        /// </summary>
        private MainController mainController;

        /// <summary>
        /// Hosts the tiles of every mode other than Eye. The Mode handler puts it into the selected
        /// tab's ScrollViewer when the mode leaves Eye, so the same viewer shows either this grid
        /// or one of the eye grids.
        /// </summary>
        private Grid FilterGrid;
        /// <summary>
        /// Rows of eye-mode time tiles, registered as the content of the "Time" tab. It is filled
        /// only while IsEyeTimeMeasurementsDisplayed is true.
        /// </summary>
        private Grid EyeTimeMeasurementsGrid;
        /// <summary>
        /// Rows of eye-mode amplitude tiles, registered as the content of the "Amplitude" tab. It
        /// is filled only while IsEyeTimeMeasurementsDisplayed is false.
        /// </summary>
        private Grid EyeAmplitudeMeasurementsGrid;
        /// <summary>
        /// Becomes true once ReBindGrid has appended the device-dependent amplitude tiles, and
        /// while it is true they are not appended again. Setting it back to false from outside
        /// would make the next rebind append a second copy of each of those tiles, with duplicate
        /// handlers.
        /// </summary>
        public bool Added = false;

        private ScrollViewer svMeasurements;

        /// <summary>
        /// Eye-mode time tiles for each theme. The key is Modes.Eye so the pair can be written into
        /// slot 0 of the matching Filters list, where the Modes.Eye lookup finds it. Because Value
        /// is a list reference, the copy of the pair held in Filters shares the same list object as
        /// this field.
        /// </summary>
        public KeyValuePair<Modes, List<UCMeasurement>> timeMeasurements_Dark;
        public KeyValuePair<Modes, List<UCMeasurement>> timeMeasurements_Light;
        /// <summary>
        /// Eye-mode amplitude tiles for each theme. ReBindGrid appends device-dependent tiles to
        /// these lists through Value. When Filters slot 0 holds a copy of one of these pairs, it
        /// points at the same list, so the appended tiles appear without reassigning the slot.
        /// </summary>
        public KeyValuePair<Modes, List<UCMeasurement>> amplitudeMeasurements_Dark;
        public KeyValuePair<Modes, List<UCMeasurement>> amplitudeMeasurements_Light;
        /// <summary>
        /// One entry per mode, looked up by key with Where and FirstOrDefault rather than by index.
        /// Index 0 is the Eye entry, and it is overwritten with either the time pair or the
        /// amplitude pair. Which eye tiles are shown therefore depends on which pair currently sits
        /// in that slot.
        /// </summary>
        public List<KeyValuePair<Modes, List<UCMeasurement>>> Filters_Dark;
        /// <summary>
        /// Light-theme counterpart, built in the same mode order so index 0 is also the Eye slot
        /// here and the slot swaps apply to both themes alike.
        /// </summary>
        public List<KeyValuePair<Modes, List<UCMeasurement>>> Filters_Light;

        #region Main

        /// <summary>
        /// Refills the eye grids from whichever pair currently sits in Filters slot 0 for the
        /// current theme. Both grids are emptied first, but only the grid chosen by
        /// IsEyeTimeMeasurementsDisplayed is refilled. The other stays empty until the flag flips
        /// and the settings handler swaps slot 0 and rebinds.
        /// </summary>
        public void ReBindEyeMeasurementGrids()
        {
            // Both grids are cleared because a WPF element can have only one parent. Adding a tile
            // that some grid still holds as a child would throw, so every tile must be detached
            // before it is placed again.
            EyeTimeMeasurementsGrid.Children.Clear();
            EyeAmplitudeMeasurementsGrid.Children.Clear();

            // The theme picks the Dark or Light list. The Modes.Eye key matches slot 0, so this
            // yields the time or amplitude list currently swapped in there. FirstOrDefault returns
            // null when no Eye entry exists, which leaves both grids empty after the clear above.
            List<UCMeasurement> measurements = userSettingsData.Theme == ML.MLThemes.Themes.Dark ?
                Filters_Dark.Where(f => f.Key == Modes.Eye).Select(f => f.Value).FirstOrDefault() :
                Filters_Light.Where(f => f.Key == Modes.Eye).Select(f => f.Value).FirstOrDefault();

            // With no Eye entry nothing is added, and the grids stay cleared.
            if (measurements != null)
            {
                // Keeps tiles valid for every coding, plus those whose coding number equals the
                // settings' SignalCoding. The int casts compare two different enums by value, so
                // their numbering has to line up. Example: under NRZ coding the eight time tiles
                // shrink to four (Eye Width, Jitter, Rise Time, Fall Time), which land in rows 0
                // to 3; under PAM4 coding the other four are shown instead.
                measurements = measurements.Where(f => f.CodingAvailability == UCMeasurement.Mode.Both || (int)f.CodingAvailability == (int)userSettingsData.SignalCoding).ToList();

                if (measurements != null)
                {
                    // The row index follows the filtered order, so tiles dropped by the coding
                    // filter leave no gap between the rows that are kept.
                    int rIndex = 0;

                    // The target grid is chosen for each tile from the same flag, so within one
                    // call every tile goes to the same grid that was just cleared.
                    foreach (var measurement in measurements)
                    {
                        (userSettingsData.IsEyeTimeMeasurementsDisplayed ? EyeTimeMeasurementsGrid : EyeAmplitudeMeasurementsGrid).RowDefinitions.Add(
                        new RowDefinition() { Height = new GridLength(0, GridUnitType.Star) });

                        // The row is set as an attached property on the tile before it is added.
                        // The RowDefinition appended just above provides a row for this index.
                        Grid.SetRow(measurement, rIndex);

                        (userSettingsData.IsEyeTimeMeasurementsDisplayed ? EyeTimeMeasurementsGrid : EyeAmplitudeMeasurementsGrid).Children.Add(measurement);

                        rIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes whichever grid the current mode shows. On the first call where a device is
        /// connected, it first appends amplitude tiles that depend on the device's optical and
        /// electrical capabilities, and records this in Added so those tiles are added only once.
        /// The settings handler calls it for Mode, SignalCoding, IsEyeTimeMeasurementsDisplayed and
        /// Theme changes.
        /// </summary>
        public void ReBindGrid()
        {
            //Initialize measurements once if dso device is connected


            if(App.Context.DSODevice != null && Added == false)
            {
                // Tiles appended here go after the ones built in the constructor, so they show
                // last in the amplitude grid. The order within each theme is OMA, VMA, Eye Outer
                // OMA, Eye Outer VMA, AOP, Extinction Ratio, TDEC, each subject to its capability
                // check. Example: an optical-only device under NRZ coding gains OMA, AOP,
                // Extinction Ratio and TDEC, while Eye Outer OMA is added but filtered out as
                // PAM4.
                if (App.Context.DSODevice.ConfigurationData.HasOptical)
                {
                    // The OMA tile is NRZ only, so under PAM4 coding the filter hides it even on
                    // an optical device.
                    amplitudeMeasurements_Dark.Value.Add(new UCMeasurement()
                    {
                        MeasurementContent = "OMA",
                        ToggleEnabledImage = "/Images/Dark/Measurements/OMA_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/OMA_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/OMA_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_OpticalModulationAmplitude,
                        SelectedMode = Modes.Eye
                    });

                    // The constructor's subscription loops ran before this tile existed. Tiles
                    // appended later therefore need the same five handlers wired here, or their
                    // add, remove and click relays and their hover storyboards would never run.
                    amplitudeMeasurements_Dark.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                    amplitudeMeasurements_Dark.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    amplitudeMeasurements_Dark.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    // Each appended tile gets its own TransformGroup holding one ScaleTransform,
                    // with the origin at the centre so scaling grows and shrinks the tile around
                    // its middle. This is the same setup the constructor gives its tiles.
                    var popOut = new TransformGroup();
                    popOut.Children.Add(new ScaleTransform());
                    amplitudeMeasurements_Dark.Value.Last().RenderTransform = popOut;
                    amplitudeMeasurements_Dark.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                }

                // This VMA tile is the eye-mode amplitude entry for electrical devices and uses
                // the VMA_Eye images. It is separate from the VMA tile in the pattern-mode list,
                // which has its own images and enum.
                if (App.Context.DSODevice.ConfigurationData.HasElectrical)
                {
                    amplitudeMeasurements_Dark.Value.Add(new UCMeasurement()
                    {
                        MeasurementContent = "VMA",
                        ToggleEnabledImage = "/Images/Dark/Measurements/VMA_Eye_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/VMA_Eye_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/VMA_Eye_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_SignalSwing,
                        SelectedMode = Modes.Eye

                    });
                    // Same handler wiring as for the OMA tile, applied to the tile just appended,
                    // which Last() returns.
                    amplitudeMeasurements_Dark.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                    amplitudeMeasurements_Dark.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    amplitudeMeasurements_Dark.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    var popOut = new TransformGroup();
                    popOut.Children.Add(new ScaleTransform());
                    amplitudeMeasurements_Dark.Value.Last().RenderTransform = popOut;
                    amplitudeMeasurements_Dark.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                }
                // Eye Outer OMA and Eye Outer VMA are PAM4 tiles. Under PAM4 coding they show
                // while the NRZ OMA and VMA tiles are filtered out, and under NRZ coding the
                // reverse holds.
                if (App.Context.DSODevice.ConfigurationData.HasOptical)
                {

                amplitudeMeasurements_Dark.Value.Add(new UCMeasurement()
                {
                    MeasurementContent = "Eye Outer OMA",
                    ToggleEnabledImage = "/Images/Dark/Measurements/Outer_OMA_Enabled.png",
                    ToggleDisabledImage = "/Images/Dark/Measurements/Outer_OMA_Disabled.png",
                    ToggleHoverImage = "/Images/Dark/Measurements/Outer_OMA_Hover.png",
                    CodingAvailability = UCMeasurement.Mode.Pam4,
                    MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeOpeningOuterOpticalModulationAmplitude,
                    SelectedMode = Modes.Eye

                });

                // Wiring for the Eye Outer OMA tile just appended to the dark list.
                amplitudeMeasurements_Dark.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                amplitudeMeasurements_Dark.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                amplitudeMeasurements_Dark.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                amplitudeMeasurements_Dark.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                amplitudeMeasurements_Dark.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                var popOut = new TransformGroup();
                popOut.Children.Add(new ScaleTransform());
                amplitudeMeasurements_Dark.Value.Last().RenderTransform = popOut;
                amplitudeMeasurements_Dark.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                }
                // Electrical devices also get the PAM4 Eye Outer VMA tile in the dark list.
                if (App.Context.DSODevice.ConfigurationData.HasElectrical)
                {

                amplitudeMeasurements_Dark.Value.Add(new UCMeasurement()
                {
                    MeasurementContent = "Eye Outer VMA",
                    ToggleEnabledImage = "/Images/Dark/Measurements/Outer_VMA_Enabled.png",
                    ToggleDisabledImage = "/Images/Dark/Measurements/Outer_VMA_Disabled.png",
                    ToggleHoverImage = "/Images/Dark/Measurements/Outer_VMA_Hover.png",
                    CodingAvailability = UCMeasurement.Mode.Pam4,
                    MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeOpeningOuterSignalSwing,
                    SelectedMode = Modes.Eye

                });

                // Wiring for the Eye Outer VMA tile just appended.
                amplitudeMeasurements_Dark.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                amplitudeMeasurements_Dark.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                amplitudeMeasurements_Dark.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                amplitudeMeasurements_Dark.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                amplitudeMeasurements_Dark.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                var popOut = new TransformGroup();
                popOut.Children.Add(new ScaleTransform());
                amplitudeMeasurements_Dark.Value.Last().RenderTransform = popOut;
                amplitudeMeasurements_Dark.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                }
                // The Light amplitude list receives the same four capability-gated tiles in the
                // same order, with Light image paths. Switching Theme after this point therefore
                // shows the matching set.
                if (App.Context.DSODevice.ConfigurationData.HasOptical)
                {
                amplitudeMeasurements_Light.Value.Add(new UCMeasurement()
                {
                    MeasurementContent = "OMA",
                    ToggleEnabledImage = "/Images/Light/Measurements/OMA_Enabled.png",
                    ToggleDisabledImage = "/Images/Light/Measurements/OMA_Disabled.png",
                    ToggleHoverImage = "/Images/Light/Measurements/OMA_Hover.png",
                    CodingAvailability = UCMeasurement.Mode.NRZ,
                    MeasurementEnum = MeasurementItemUI.MeasurementItemUI_OpticalModulationAmplitude,
                    SelectedMode = Modes.Eye

                });

                // Wiring for the light OMA tile, so hover and clicks behave the same in both
                // themes.
                amplitudeMeasurements_Light.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                amplitudeMeasurements_Light.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                amplitudeMeasurements_Light.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                amplitudeMeasurements_Light.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                amplitudeMeasurements_Light.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                var popOut = new TransformGroup();
                popOut.Children.Add(new ScaleTransform());
                amplitudeMeasurements_Light.Value.Last().RenderTransform = popOut;
                amplitudeMeasurements_Light.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                }
                // Light counterpart of the electrical VMA tile.
                if (App.Context.DSODevice.ConfigurationData.HasElectrical)
                {

                amplitudeMeasurements_Light.Value.Add(new UCMeasurement()
                {
                    MeasurementContent = "VMA",
                    ToggleEnabledImage = "/Images/Light/Measurements/VMA_Eye_Enabled.png",
                    ToggleDisabledImage = "/Images/Light/Measurements/VMA_Eye_Disabled.png",
                    ToggleHoverImage = "/Images/Light/Measurements/VMA_Eye_Hover.png",
                    CodingAvailability = UCMeasurement.Mode.NRZ,
                    MeasurementEnum = MeasurementItemUI.MeasurementItemUI_SignalSwing,
                    SelectedMode = Modes.Eye

                });
                // Wiring for the light VMA tile just appended.
                amplitudeMeasurements_Light.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                amplitudeMeasurements_Light.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                amplitudeMeasurements_Light.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                amplitudeMeasurements_Light.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                amplitudeMeasurements_Light.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                var popOut = new TransformGroup();
                popOut.Children.Add(new ScaleTransform());
                amplitudeMeasurements_Light.Value.Last().RenderTransform = popOut;
                amplitudeMeasurements_Light.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                }
                // Light counterpart of the PAM4 Eye Outer OMA tile.
                if (App.Context.DSODevice.ConfigurationData.HasOptical)
                {

                amplitudeMeasurements_Light.Value.Add(new UCMeasurement()
                {
                    MeasurementContent = "Eye Outer OMA",
                    ToggleEnabledImage = "/Images/Light/Measurements/Outer_OMA_Enabled.png",
                    ToggleDisabledImage = "/Images/Light/Measurements/Outer_OMA_Disabled.png",
                    ToggleHoverImage = "/Images/Light/Measurements/Outer_OMA_Hover.png",
                    CodingAvailability = UCMeasurement.Mode.Pam4,
                    MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeOpeningOuterOpticalModulationAmplitude,
                    SelectedMode = Modes.Eye

                }); 
                // Wiring for the light Eye Outer OMA tile just appended.
                amplitudeMeasurements_Light.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                amplitudeMeasurements_Light.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                amplitudeMeasurements_Light.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                amplitudeMeasurements_Light.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                amplitudeMeasurements_Light.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                var popOut = new TransformGroup();
                popOut.Children.Add(new ScaleTransform());
                amplitudeMeasurements_Light.Value.Last().RenderTransform = popOut;
                amplitudeMeasurements_Light.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                }
                // Light counterpart of the PAM4 Eye Outer VMA tile.
                if (App.Context.DSODevice.ConfigurationData.HasElectrical)
                {

                amplitudeMeasurements_Light.Value.Add(new UCMeasurement()
                {
                    MeasurementContent = "Eye Outer VMA",
                    ToggleEnabledImage = "/Images/Light/Measurements/Outer_VMA_Enabled.png",
                    ToggleDisabledImage = "/Images/Light/Measurements/Outer_VMA_Disabled.png",
                    ToggleHoverImage = "/Images/Light/Measurements/Outer_VMA_Hover.png",
                    CodingAvailability = UCMeasurement.Mode.Pam4,
                    MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeOpeningOuterSignalSwing,
                    SelectedMode = Modes.Eye

                });
                // Wiring for the light Eye Outer VMA tile just appended.
                amplitudeMeasurements_Light.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                amplitudeMeasurements_Light.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                amplitudeMeasurements_Light.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                amplitudeMeasurements_Light.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                amplitudeMeasurements_Light.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                var popOut = new TransformGroup();
                popOut.Children.Add(new ScaleTransform());
                amplitudeMeasurements_Light.Value.Last().RenderTransform = popOut;
                amplitudeMeasurements_Light.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                }

                // AOP and Extinction Ratio are added to both themes inside one optical check. Each
                // is coded Both, so they pass the coding filter whatever SignalCoding is.
                if (App.Context.DSODevice.ConfigurationData.HasOptical)
                {
                    amplitudeMeasurements_Dark.Value.Add(new UCMeasurement()
                    {
                        MeasurementContent = "AOP",
                        ToggleEnabledImage = "/Images/Dark/Measurements/AOP_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/AOP_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/AOP_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Both,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_OpticalAveragePower,
                        SelectedMode = Modes.Eye,
                        Visibility = App.Context.DSODevice.ConfigurationData.HasOptical ? Visibility.Visible:Visibility.Collapsed,
                    });

                    // Wiring for the dark AOP tile just appended.
                    amplitudeMeasurements_Dark.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                    amplitudeMeasurements_Dark.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    amplitudeMeasurements_Dark.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    var popOut = new TransformGroup();
                    popOut.Children.Add(new ScaleTransform());
                    amplitudeMeasurements_Dark.Value.Last().RenderTransform = popOut;
                    amplitudeMeasurements_Dark.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                    // Light AOP tile, appended right after the dark one so both lists grow in
                    // step.
                    amplitudeMeasurements_Light.Value.Add(new UCMeasurement()
                    {
                        MeasurementContent = "AOP",
                        ToggleEnabledImage = "/Images/Light/Measurements/AOP_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/AOP_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/AOP_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Both,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_OpticalAveragePower,
                        SelectedMode = Modes.Eye,
                    });

                    // Wiring for the light AOP tile.
                    amplitudeMeasurements_Light.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    amplitudeMeasurements_Light.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    amplitudeMeasurements_Light.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                    amplitudeMeasurements_Light.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    amplitudeMeasurements_Light.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    // popOut1 to popOut3 need distinct names because they share one block with
                    // popOut, and C# does not allow a second local of the same name in the same
                    // scope.
                    var popOut1 = new TransformGroup();
                    popOut1.Children.Add(new ScaleTransform());
                    amplitudeMeasurements_Light.Value.Last().RenderTransform = popOut1;
                    amplitudeMeasurements_Light.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                    // Dark Extinction Ratio tile, coded Both.
                    amplitudeMeasurements_Dark.Value.Add(new UCMeasurement()
                    {
                        MeasurementContent = "Extinction Ratio",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Extinction_ratio_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Extinction_ratio_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Extinction_ratio_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Both,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_ExtinctionRatio,
                        SelectedMode = Modes.Eye
                    });

                    // Wiring for the dark Extinction Ratio tile.
                    amplitudeMeasurements_Dark.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                    amplitudeMeasurements_Dark.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    amplitudeMeasurements_Dark.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    var popOut2 = new TransformGroup();
                    popOut2.Children.Add(new ScaleTransform());
                    amplitudeMeasurements_Dark.Value.Last().RenderTransform = popOut2;
                    amplitudeMeasurements_Dark.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                    // Light Extinction Ratio tile.
                    amplitudeMeasurements_Light.Value.Add(new UCMeasurement()
                    {
                        MeasurementContent = "Extinction Ratio",
                        ToggleEnabledImage = "/Images/Light/Measurements/Extinction_ratio_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/Extinction_ratio_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/Extinction_ratio_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Both,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_ExtinctionRatio,
                        SelectedMode = Modes.Eye
                    });

                    // Wiring for the light Extinction Ratio tile.
                    amplitudeMeasurements_Light.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    amplitudeMeasurements_Light.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    amplitudeMeasurements_Light.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                    amplitudeMeasurements_Light.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    amplitudeMeasurements_Light.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    var popOut3 = new TransformGroup();
                    popOut3.Children.Add(new ScaleTransform());
                    amplitudeMeasurements_Light.Value.Last().RenderTransform = popOut3;
                    amplitudeMeasurements_Light.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);
                }


                // TDEC is NRZ only and is added to both themes for optical devices. Under PAM4
                // coding it is filtered out.
                if (App.Context.DSODevice.ConfigurationData.HasOptical)
                {
                    amplitudeMeasurements_Dark.Value.Add(new UCMeasurement()
                    {
                        MeasurementContent = "TDEC",
                        ToggleEnabledImage = "/Images/Dark/Measurements/TDEC_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/TDEC_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/TDEC_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_TransmitterDispersiveEyeClosure,
                        SelectedMode = Modes.Eye
                    });

                    // Wiring for the dark TDEC tile.
                    amplitudeMeasurements_Dark.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    amplitudeMeasurements_Dark.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                    amplitudeMeasurements_Dark.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    amplitudeMeasurements_Dark.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    var popOut = new TransformGroup();
                    popOut.Children.Add(new ScaleTransform());
                    amplitudeMeasurements_Dark.Value.Last().RenderTransform = popOut;
                    amplitudeMeasurements_Dark.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);

                    amplitudeMeasurements_Light.Value.Add(new UCMeasurement()
                    {
                        MeasurementContent = "TDEC",
                        ToggleEnabledImage = "/Images/Light/Measurements/TDEC_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/TDEC_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/TDEC_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_TransmitterDispersiveEyeClosure,
                        SelectedMode = Modes.Eye
                    });

                    // Wiring for the light TDEC tile, the last device-dependent addition.
                    amplitudeMeasurements_Light.Value.Last().OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    amplitudeMeasurements_Light.Value.Last().OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    amplitudeMeasurements_Light.Value.Last().OnMouseClicked += Filt_OnMouseClicked;
                    amplitudeMeasurements_Light.Value.Last().MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    amplitudeMeasurements_Light.Value.Last().MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    var popOut1 = new TransformGroup();
                    popOut1.Children.Add(new ScaleTransform());
                    amplitudeMeasurements_Light.Value.Last().RenderTransform = popOut1;
                    amplitudeMeasurements_Light.Value.Last().RenderTransformOrigin = new Point(0.5, 0.5);
                }

                // Set only inside the device check. When no device is connected yet, the
                // capability tiles are skipped and the next rebind tries again. Once the flag is
                // set, later calls only refill grids.
                Added = true;
            }

            //display appropriate measurements based on current state of app
            if (userSettingsData.Mode == Modes.Eye)
            {
                // Eye mode refills the time or amplitude grid through the shared helper; every
                // other mode uses FilterGrid below.
                ReBindEyeMeasurementGrids();
            }
            else
            {
                // Cleared before refilling for the same single-parent reason as the eye grids. A
                // mode whose list is empty leaves the grid empty: in the dark theme Freq has no
                // tiles, so nothing is shown for it.
                FilterGrid.Children.Clear();

                // Looks up the list keyed by the current mode. Slot 0 is keyed Eye and never
                // matches here, because this branch runs only when the mode is not Eye.
                List<UCMeasurement> measurements = userSettingsData.Theme == ML.MLThemes.Themes.Dark ?
                    Filters_Dark.Where(f => f.Key == userSettingsData.Mode).Select(f => f.Value).FirstOrDefault() :
                    Filters_Light.Where(f => f.Key == userSettingsData.Mode).Select(f => f.Value).FirstOrDefault();

                // A mode with no entry in Filters yields null, and the cleared grid stays empty.
                if (measurements != null)
                {
                    // Same coding filter as the eye path. Example: in Pat mode under PAM4 coding
                    // only V rms and RJ remain, the two tiles coded Both among its nine, and they
                    // go into rows 0 and 1.
                    measurements = measurements.Where(f => f.CodingAvailability == UCMeasurement.Mode.Both || (int)f.CodingAvailability == (int)userSettingsData.SignalCoding).ToList();

                    if (measurements != null)
                    {
                        // Restarts at 0 on every call, matching the cleared Children collection.
                        int rIndex = 0;

                        foreach (var measurement in measurements)
                        {
                            // A new star-sized row is appended for each kept tile before the tile
                            // is placed in it by index.
                            FilterGrid.RowDefinitions.Add(
                            new RowDefinition() { Height = new GridLength(0, GridUnitType.Star) });

                            Grid.SetRow(measurement, rIndex);

                            // Adding succeeds because the clear above detached every tile from
                            // this grid.
                            FilterGrid.Children.Add(measurement);

                            rIndex++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Relays a tile's click unchanged through OnMeasurementMouseClicked. The null-conditional
        /// call means nothing happens when no one has subscribed.
        /// </summary>
        private void Filt_OnMouseClicked(object obj)
        {
            OnMeasurementMouseClicked?.Invoke(obj);
        }

        /// <summary>
        /// Builds every themed tile list up front. Each list is a Modes-keyed pair, and the eye
        /// time and amplitude lists are kept outside Filters until they are swapped into index 0.
        /// userSettingsData must be assigned before anything subscribes to it. The tab control is touched only
        /// after InitializeComponent has created it.
        /// </summary>
        public LeftPanelMeasurements()
        {
            // Read before anything else, because the rebind path and every settings handler use
            // this reference.
            userSettingsData = App.Context.UserSettings;

            // The grids are created before InitializeComponent so they can be handed to the tab
            // control right after it runs.
            FilterGrid = new Grid();
            EyeTimeMeasurementsGrid = new Grid();
            EyeAmplitudeMeasurementsGrid = new Grid();
            svMeasurements = new ScrollViewer();


            // Dark eye time tiles. Eye Width appears twice, once per coding, with different
            // MeasurementEnum values. The coding filter lets at most one of them through at a
            // time, so the panel lists a single Eye Width.
            timeMeasurements_Dark = new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Eye,
                new List<UCMeasurement>
                {
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Width",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Width_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Width_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Width_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeWidth,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Width",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Width_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Width_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Width_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeWidth,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Width(H) BER",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Width_BER_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Width_BER_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Width_BER_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeWidth_BER,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Jitter",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Jitter_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Jitter_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Jitter_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_Jitter,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Rise Time",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Rise_Time_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Rise_Time_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Rise_Time_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_RiseTime,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Fall Time",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Fall_Time_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Fall_Time_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Fall_Time_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_FallTime,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "ESMW",
                        ToggleEnabledImage = "/Images/Dark/Measurements/ESMW_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/ESMW_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/ESMW_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_ESMW,
                        SelectedMode = Modes.Eye


                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Skews",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Skews_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Skews_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Skews_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeHorizontalSkews,
                        SelectedMode = Modes.Eye

                    }
                });


            // Light counterpart of the time tiles: the same eight entries in the same order, with
            // Light image paths.
            timeMeasurements_Light = new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Eye,
                new List<UCMeasurement>
                {
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Width",
                        ToggleEnabledImage = "/Images/Light/Measurements/Eye_Width_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/Eye_Width_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/Eye_Width_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeWidth,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Width",
                        ToggleEnabledImage = "/Images/Light/Measurements/Eye_Width_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/Eye_Width_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/Eye_Width_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeWidth,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Width(H) BER",
                        ToggleEnabledImage = "/Images/Light/Measurements/Eye_Width_BER_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/Eye_Width_BER_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/Eye_Width_BER_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeWidth_BER,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Jitter",
                        ToggleEnabledImage = "/Images/Light/Measurements/Jitter_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/Jitter_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/Jitter_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_Jitter,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Rise Time",
                        ToggleEnabledImage = "/Images/Light/Measurements/Rise_Time_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/Rise_Time_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/Rise_Time_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_RiseTime,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Fall Time",
                        ToggleEnabledImage = "/Images/Light/Measurements/Fall_Time_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/Fall_Time_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/Fall_Time_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_FallTime,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "ESMW",
                        ToggleEnabledImage = "/Images/Light/Measurements/ESMW_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/ESMW_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/ESMW_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_ESMW,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Skews",
                        ToggleEnabledImage = "/Images/Light/Measurements/Eye_Skews_Enabled.png",
                        ToggleDisabledImage = "/Images/Light/Measurements/Eye_Skews_Disabled.png",
                        ToggleHoverImage = "/Images/Light/Measurements/Eye_Skews_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeHorizontalSkews,
                        SelectedMode = Modes.Eye
                    }
                });

            // Dark eye amplitude tiles built here; ReBindGrid later appends the device-dependent
            // ones. Labels such as One & Zero and Eye Amplitude repeat with different codings, so
            // the coding filter picks one per label. Of these 22 tiles, 8 are NRZ, 5 are Both and
            // 9 are PAM4, so NRZ coding shows 13 and PAM4 shows 14 before any device tiles.
            amplitudeMeasurements_Dark = new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Eye,
                new List<UCMeasurement>
                {
                    new UCMeasurement()
                    {
                        MeasurementContent = "One & Zero",
                        ToggleEnabledImage = "/Images/Dark/Measurements/One_Zero_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/One_Zero_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/One_Zero_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_TopandBaseOneVoltageMeasurement,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "One & Zero",
                        ToggleEnabledImage = "/Images/Dark/Measurements/One_Zero_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/One_Zero_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/One_Zero_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_TopandBaseOneVoltage,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Top & Base",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Top_Base_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Top_Base_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Top_Base_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_TopBaseVoltageAverage,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Min & Max",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Min_Max_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Min_Max_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Min_Max_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Both,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_MinMaxVoltage,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Mask",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Mask_Selected_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Mask_Selected_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Mask_Selected_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeHitsToAmplitude,
                        SelectedMode=Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Peak To Peak",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Peak_To_Peak_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Peak_To_Peak_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Peak_To_Peak_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Both,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PeakToPeak_Amplitude,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Amplitude",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Amplitude_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Amplitude_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Amplitude_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeHeight,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Amplitude",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Amplitude_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Amplitude_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Amplitude_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeOpening,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Height",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Height_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Height_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Height_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeVertical,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Height(V)",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Height_V_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Height_V_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Height_V_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeVertical,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Eye Height(V) BER",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Eye_Height_V_BER_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Eye_Height_V_BER_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Eye_Height_V_BER_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeVertical_BER,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Crossing %",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Crossing_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Crossing_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Crossing_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_Crossing_Percent,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "Noise",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Noise_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Noise_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Noise_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_Noise,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "SNR",
                        ToggleEnabledImage = "/Images/Dark/Measurements/SNR_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/SNR_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/SNR_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.NRZ,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_AddedNoiseRMS,
                        SelectedMode = Modes.Eye

                    },
                    new UCMeasurement()
                    {
						MeasurementContent = "VEC",
						ToggleEnabledImage = "/Images/Dark/Measurements/VEC_Enabled.png",
						ToggleDisabledImage = "/Images/Dark/Measurements/VEC_Disabled.png",
						ToggleHoverImage = "/Images/Dark/Measurements/VEC_Hover.png",
						CodingAvailability = UCMeasurement.Mode.Both,
						MeasurementEnum = MeasurementItemUI.MeasurementItemUI_VerticalEyeClosure,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
						MeasurementContent = "VEO",
						ToggleEnabledImage = "/Images/Dark/Measurements/VEO_Enabled.png",
						ToggleDisabledImage = "/Images/Dark/Measurements/VEO_Disabled.png",
						ToggleHoverImage = "/Images/Dark/Measurements/VEO_Hover.png",
						CodingAvailability = UCMeasurement.Mode.Both,
						MeasurementEnum = MeasurementItemUI.MeasurementItemUI_VerticalEyeOpening,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "V rms",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Vrms_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Vrms_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Vrms_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Both,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_GeneralStandardDeviation,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "SNDR",
                        ToggleEnabledImage = "/Images/Dark/Measurements/SNDR_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/SNDR_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/SNDR_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_SignalToNoiseAndDistortionRatio,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "TDECQ",
                        ToggleEnabledImage = "/Images/Dark/Measurements/TDECQ_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/TDECQ_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/TDECQ_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_TDECQ,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "RLM",
                        ToggleEnabledImage = "/Images/Dark/Measurements/RLM_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/RLM_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/RLM_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_LevelSeparationMismatchRatio,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
                        MeasurementContent = "far-end pre-cursor ISI ratio",
                        ToggleEnabledImage = "/Images/Dark/Measurements/Far_End_Pre_Cursor_ISI_Ratio_Enabled.png",
                        ToggleDisabledImage = "/Images/Dark/Measurements/Far_End_Pre_Cursor_ISI_Ratio_Disabled.png",
                        ToggleHoverImage = "/Images/Dark/Measurements/Far_End_Pre_Cursor_ISI_Ratio_Hover.png",
                        CodingAvailability = UCMeasurement.Mode.Pam4,
                        MeasurementEnum = MeasurementItemUI.MeasurementItemUI_FarEndPreCursorISIRatio,
                        SelectedMode = Modes.Eye
                    },
                    new UCMeasurement()
                    {
						MeasurementContent = "OpenEyeMSA",
						ToggleEnabledImage = "/Images/Dark/Measurements/OpenEyeMSAMasurements_Enabled.png",
						ToggleDisabledImage = "/Images/Dark/Measurements/OpenEyeMSAMasurements_Disabled.png",
						ToggleHoverImage = "/Images/Dark/Measurements/OpenEyeMSAMasurements_Hover.png",
						CodingAvailability = UCMeasurement.Mode.Pam4,
						MeasurementEnum = MeasurementItemUI.MeasurementItemUI_OpenEyeMinimumSpecWidthfromHistogram,
                        SelectedMode = Modes.Eye
                    },
                });

            // Light amplitude tiles. This list has 20 entries: 8 NRZ, 4 Both and 8 PAM4. Under NRZ
            // coding it shows 12 tiles before any device tiles are added.
            amplitudeMeasurements_Light = new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Eye,
                    new List<UCMeasurement>
                    {
                        new UCMeasurement()
                        {
                            MeasurementContent = "One & Zero",
                            ToggleEnabledImage = "/Images/Light/Measurements/One_Zero_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/One_Zero_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/One_Zero_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_TopandBaseOneVoltageMeasurement,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "One & Zero",
                            ToggleEnabledImage = "/Images/Light/Measurements/One_Zero_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/One_Zero_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/One_Zero_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Pam4,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_TopandBaseOneVoltage,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Top & Base",
                            ToggleEnabledImage = "/Images/Light/Measurements/Top_Base_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Top_Base_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Top_Base_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_TopBaseVoltageAverage,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Min & Max",
                            ToggleEnabledImage = "/Images/Light/Measurements/Min_Max_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Min_Max_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Min_Max_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_MinMaxVoltage,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Mask",
                            ToggleEnabledImage = "/Images/Light/Measurements/Mask_Selected_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Mask_Selected_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Mask_Selected_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeHitsToAmplitude,
                            SelectedMode=Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Peak To Peak",
                            ToggleEnabledImage = "/Images/Light/Measurements/Peak_To_Peak_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Peak_To_Peak_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Peak_To_Peak_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PeakToPeak_Amplitude,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Eye Amplitude",
                            ToggleEnabledImage = "/Images/Light/Measurements/Eye_Amplitude_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Eye_Amplitude_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Eye_Amplitude_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Pam4,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeHeight,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Eye Amplitude",
                            ToggleEnabledImage = "/Images/Light/Measurements/Eye_Amplitude_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Eye_Amplitude_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Eye_Amplitude_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeOpening,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Eye Height",
                            ToggleEnabledImage = "/Images/Light/Measurements/Eye_Height_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Eye_Height_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Eye_Height_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_EyeVertical,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Eye Height(V)",
                            ToggleEnabledImage = "/Images/Light/Measurements/Eye_Height_V_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Eye_Height_V_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Eye_Height_V_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Pam4,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeVertical,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Eye Height(V) BER",
                            ToggleEnabledImage = "/Images/Light/Measurements/Eye_Height_V_BER_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Eye_Height_V_BER_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Eye_Height_V_BER_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Pam4,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_EyeVertical_BER,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Crossing %",
                            ToggleEnabledImage = "/Images/Light/Measurements/Crossing_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Crossing_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Crossing_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_Crossing_Percent,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Noise",
                            ToggleEnabledImage = "/Images/Light/Measurements/Noise_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Noise_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Noise_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_Noise,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "SNR",
                            ToggleEnabledImage = "/Images/Light/Measurements/SNR_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/SNR_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/SNR_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_AddedNoiseRMS,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "VEC",
                            ToggleEnabledImage = "/Images/Light/Measurements/VEC_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/VEC_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/VEC_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_VerticalEyeClosure,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "V rms",
                            ToggleEnabledImage = "/Images/Light/Measurements/Vrms_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Vrms_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Vrms_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_GeneralStandardDeviation,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "SNDR",
                            ToggleEnabledImage = "/Images/Light/Measurements/SNDR_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/SNDR_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/SNDR_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Pam4,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_SignalToNoiseAndDistortionRatio,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "TDECQ",
                            ToggleEnabledImage = "/Images/Light/Measurements/TDECQ_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/TDECQ_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/TDECQ_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Pam4,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_TDECQ,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "RLM",
                            ToggleEnabledImage = "/Images/Light/Measurements/RLM_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/RLM_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/RLM_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Pam4,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PAM4_LevelSeparationMismatchRatio,
                            SelectedMode = Modes.Eye
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "far-end pre-cursor ISI ratio",
                            ToggleEnabledImage = "/Images/Light/Measurements/Far_End_Pre_Cursor_ISI_Ratio_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Far_End_Pre_Cursor_ISI_Ratio_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Far_End_Pre_Cursor_ISI_Ratio_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Pam4,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_FarEndPreCursorISIRatio,
                            SelectedMode = Modes.Eye
                        },
                    });

            // Dark per-mode lists. The Eye entry starts empty and is replaced with the time pair
            // shortly after InitializeComponent, before anything reads it. The Freq entry has no
            // tiles in this theme.
            Filters_Dark = new List<KeyValuePair<Modes, List<UCMeasurement>>>
            {
                //Eye Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Eye,
                    new List<UCMeasurement>()),

                //Pattern Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Pat,
                    new List<UCMeasurement>
                    {
                        new UCMeasurement()
                        {
                            // Pattern-mode tiles. All are NRZ except V rms and RJ, which are coded
                            // Both.
                            MeasurementContent = "Fall Time",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Pattern_Fall_Time_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Pattern_Fall_Time_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Pattern_Fall_Time_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternFallTime,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Post-E Width",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Post_E_Width_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Post_E_Width_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Post_E_Width_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PostE_Width,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Post-E Height",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Post_E_Height_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Post_E_Height_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Post_E_Height_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PostE_Height,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "V rms",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Vrms_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Vrms_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Vrms_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternMeasurements_StandardDeviation,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "RJ",
                            ToggleEnabledImage = "/Images/Dark/Measurements/RJ_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/RJ_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/RJ_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternMeasurements_RJ,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Rise Time",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Pattern_Rise_Time_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Pattern_Rise_Time_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Pattern_Rise_Time_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternRiseTime,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Pre-E Width",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Pre_E_Width_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Pre_E_Width_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Pre_E_Width_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PreE_Width,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Pre-E Height",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Pre_E_Height_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Pre_E_Height_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Pre_E_Height_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PreE_Height,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "VMA",
                            ToggleEnabledImage = "/Images/Dark/Measurements/VMA_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/VMA_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/VMA_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternMeasurementsVMA,
                            SelectedMode = Modes.Pat
                        }
                    }),

                //S21 Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.S21,
                    new List<UCMeasurement>
                    {
                        new UCMeasurement()
                        {
                            // S21 tiles are coded Both, so both show under any coding.
                            MeasurementContent = "3 dB Point",
                            ToggleEnabledImage = "/Images/Dark/Measurements/ThreedBPoint_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/ThreedBPoint_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/ThreedBPoint_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_S21_3DbPoint,
                            SelectedMode = Modes.S21
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Loss at Nyquist",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Loss_AT_Nyquist_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Loss_AT_Nyquist_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Loss_AT_Nyquist_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_S21_LossAtNyquist,
                            SelectedMode = Modes.S21
                        }
                    }),

                //Frequency Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Freq,
                    new List<UCMeasurement>()),

                //Jitter Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Jit,
                    new List<UCMeasurement>
                    {
                        new UCMeasurement()
                        {
                            // Jitter mode has two NRZ tiles, so under PAM4 coding its grid is
                            // empty.
                            MeasurementContent = "DJ & RJ",
                            ToggleEnabledImage = "/Images/Dark/Measurements/DJ_RJ_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/DJ_RJ_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/DJ_RJ_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_BusSpecificMeasurement,
                            SelectedMode = Modes.Jit
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Noise",
                            ToggleEnabledImage = "/Images/Dark/Measurements/Noise_Enabled.png",
                            ToggleDisabledImage = "/Images/Dark/Measurements/Noise_Disabled.png",
                            ToggleHoverImage = "/Images/Dark/Measurements/Noise_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_BusLane1,
                            SelectedMode = Modes.Jit
                        }
                    })
            };


            // Light per-mode lists in the same order as the dark ones, so index 0 is the Eye slot
            // here too.
            Filters_Light = new List<KeyValuePair<Modes, List<UCMeasurement>>>
            {
                //Eye Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Eye,
                    new List<UCMeasurement>()),

                //Pattern Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Pat,
                    new List<UCMeasurement>
                    {
                        new UCMeasurement()
                        {
                            MeasurementContent = "Fall Time",
                            ToggleEnabledImage = "/Images/Light/Measurements/Pattern_Fall_Time_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Pattern_Fall_Time_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Pattern_Fall_Time_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternFallTime,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Post-E Width",
                            ToggleEnabledImage = "/Images/Light/Measurements/Post_E_Width_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Post_E_Width_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Post_E_Width_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PostE_Width,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Post-E Height",
                            ToggleEnabledImage = "/Images/Light/Measurements/Post_E_Height_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Post_E_Height_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Post_E_Height_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PostE_Height,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "V rms",
                            ToggleEnabledImage = "/Images/Light/Measurements/Vrms_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Vrms_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Vrms_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternMeasurements_StandardDeviation,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "RJ",
                            ToggleEnabledImage = "/Images/Light/Measurements/RJ_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/RJ_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/RJ_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternMeasurements_RJ,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Rise Time",
                            ToggleEnabledImage = "/Images/Light/Measurements/Pattern_Rise_Time_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Pattern_Rise_Time_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Pattern_Rise_Time_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternRiseTime,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Pre-E Width",
                            ToggleEnabledImage = "/Images/Light/Measurements/Pre_E_Width_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Pre_E_Width_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Pre_E_Width_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PreE_Width,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Pre-E Height",
                            ToggleEnabledImage = "/Images/Light/Measurements/Pre_E_Height_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Pre_E_Height_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Pre_E_Height_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PreE_Height,
                            SelectedMode = Modes.Pat
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "VMA",
                            ToggleEnabledImage = "/Images/Light/Measurements/VMA_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/VMA_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/VMA_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_PatternMeasurementsVMA,
                            SelectedMode = Modes.Pat
                        }
                    }),

                //S21 Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.S21,
                    new List<UCMeasurement>
                    {
                        new UCMeasurement()
                        {
                            MeasurementContent = "3 dB Point",
                            ToggleEnabledImage = "/Images/Light/Measurements/ThreedBPoint_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/ThreedBPoint_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/ThreedBPoint_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_S21_3DbPoint,
                            SelectedMode = Modes.S21
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Loss at Nyquist",
                            ToggleEnabledImage = "/Images/Light/Measurements/Loss_AT_Nyquist_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Loss_AT_Nyquist_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Loss_AT_Nyquist_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_S21_LossAtNyquist,
                            SelectedMode = Modes.S21
                        }
                    }),

                //Frequency Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Freq,
                    new List<UCMeasurement>()
                    {
                        new UCMeasurement()
                        {
                            // The light Freq tile sets no MeasurementEnum or SelectedMode, so both
                            // keep whatever UCMeasurement gives them by default. It is coded Both,
                            // so it passes the coding filter.
                            MeasurementContent = "THD",
                            ToggleEnabledImage = "/Images/Light/Measurements/THD_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/THD_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/THD_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.Both,
                        }
                    }),

                //Jitter Filter
                new KeyValuePair<Modes, List<UCMeasurement>>(Modes.Jit,
                    new List<UCMeasurement>
                    {
                        new UCMeasurement()
                        {
                            // Light Jitter tiles, NRZ only, like the dark ones.
                            MeasurementContent = "DJ & RJ",
                            ToggleEnabledImage = "/Images/Light/Measurements/DJ_RJ_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/DJ_RJ_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/DJ_RJ_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_BusSpecificMeasurement,
                            SelectedMode = Modes.Jit
                        },
                        new UCMeasurement()
                        {
                            MeasurementContent = "Noise",
                            ToggleEnabledImage = "/Images/Light/Measurements/Noise_Enabled.png",
                            ToggleDisabledImage = "/Images/Light/Measurements/Noise_Disabled.png",
                            ToggleHoverImage = "/Images/Light/Measurements/Noise_Hover.png",
                            CodingAvailability = UCMeasurement.Mode.NRZ,
                            MeasurementEnum = MeasurementItemUI.MeasurementItemUI_BusLane1,
                            SelectedMode = Modes.Jit
                        }
                    })
            };

            // Creates the XAML-declared parts, including tabControl and brdDisabled, which the
            // code references only after this point.
            InitializeComponent();

            #region Events Subscription
            // Subscribing after the tile lists exist means a settings change cannot start a rebind
            // against lists that are still null.
            userSettingsData.PropertyChanged += UserSettingsData_PropertyChanged;

            svMeasurements.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            svMeasurements.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;

            // The Eye slot starts with the time tiles, matching the "Time" tab selected below. The
            // IsEyeTimeMeasurementsDisplayed handler swaps it later.
            Filters_Dark[0] = timeMeasurements_Dark;
            Filters_Light[0] = timeMeasurements_Light;

            // Subscribed before the tabs are added and selected. If choosing index 0 raises the
            // selection event, the handler writes IsEyeTimeMeasurementsDisplayed = true.
            tabControl.onTabControlSelectionChanged += TabControl_onTabControlSelectionChanged;

            // The headers "Time" and "Amplitude" are the exact strings the selection handler
            // switches on. Renaming a tab here means changing the matching case there as well.
            tabControl.AddItem("Time", EyeTimeMeasurementsGrid);
            tabControl.AddItem("Amplitude", EyeAmplitudeMeasurementsGrid);

            // Starts on the Time tab, consistent with the time pair already placed in slot 0.
            tabControl.SelectedTabIndex = 0;

            // One variable is reused across all four loops, but a new TransformGroup is created
            // for each tile, so no two tiles share a transform.
            TransformGroup popOut;
            // Wires every tile in every mode list, including the time tiles now in slot 0. The
            // amplitude lists are not in Filters at this point, which is why they get their own
            // loops below.
            foreach (var filter in Filters_Dark)
            {
                foreach (var measurement in filter.Value)
                {
                    // Add and remove both go through private relays that check the selected flag
                    // before raising the panel's public events.
                    measurement.OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    measurement.OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    measurement.OnMouseClicked += Filt_OnMouseClicked;
                    measurement.MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    measurement.MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    // A per-tile ScaleTransform centred by the 0.5, 0.5 origin, the same setup
                    // ReBindGrid gives tiles it appends.
                    popOut = new TransformGroup();
                    popOut.Children.Add(new ScaleTransform());
                    measurement.RenderTransform = popOut;
                    measurement.RenderTransformOrigin = new Point(0.5, 0.5);
                }
            }

            // Same wiring for the light lists, so a Theme change brings tiles that already respond
            // to clicks and hover.
            foreach (var filter in Filters_Light)
            {
                foreach (var measurement in filter.Value)
                {
                    measurement.OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                    measurement.OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                    measurement.OnMouseClicked += Filt_OnMouseClicked;
                    measurement.MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                    measurement.MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                    popOut = new TransformGroup();
                    popOut.Children.Add(new ScaleTransform());
                    measurement.RenderTransform = popOut;
                    measurement.RenderTransformOrigin = new Point(0.5, 0.5);
                }
            }

            // Amplitude tiles need this separate pass because Filters slot 0 holds the time pair
            // here. Without it they would have no click or hover handling once swapped in. Their
            // device-dependent additions get the same wiring in ReBindGrid.
            foreach (var measurement in amplitudeMeasurements_Dark.Value)
            {
                measurement.OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                measurement.OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                measurement.OnMouseClicked += Filt_OnMouseClicked;
                measurement.MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                measurement.MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                popOut = new TransformGroup();
                popOut.Children.Add(new ScaleTransform());
                measurement.RenderTransform = popOut;
                measurement.RenderTransformOrigin = new Point(0.5, 0.5);
            }

            // Light amplitude tiles, wired for the same reason as the dark ones above.
            foreach (var measurement in amplitudeMeasurements_Light.Value)
            {
                measurement.OnAddMeasurementClick += Filt_OnAddMeasurementClick;
                measurement.OnRemoveMeasurementClick += Filt_OnRemoveMeasurementClick;
                measurement.OnMouseClicked += Filt_OnMouseClicked;
                measurement.MouseEnter += new MouseEventHandler(Filt_MouseEnter);
                measurement.MouseLeave += new MouseEventHandler(Filt_MouseLeave);

                popOut = new TransformGroup();
                popOut.Children.Add(new ScaleTransform());
                measurement.RenderTransform = popOut;
                measurement.RenderTransformOrigin = new Point(0.5, 0.5);
            }
        }



        /// <summary>
        /// Plays the OnMouseLeave1 storyboard, looked up by key in this control's Resources, on the
        /// tile the pointer left. The sender is cast with as, so it is expected to be one of the
        /// UCMeasurement tiles wired in this class.
        /// </summary>
        private void Filt_MouseLeave(object sender, MouseEventArgs e)
        {
            // Looked up on every event rather than cached, so the storyboard comes from whatever
            // the resource dictionary holds at that moment.
            Storyboard tAnimation = this.Resources["OnMouseLeave1"] as Storyboard;

            (sender as UCMeasurement).BeginStoryboard(tAnimation);
        }

        /// <summary>
        /// Plays the OnMouseEnter1 storyboard on the tile the pointer entered, the counterpart of
        /// the leave handler above.
        /// </summary>
        private void Filt_MouseEnter(object sender, MouseEventArgs e)
        {
            Storyboard tAnimation = this.Resources["OnMouseEnter1"] as Storyboard;

            (sender as UCMeasurement).BeginStoryboard(tAnimation);
        }
        #endregion
        #endregion

        #region events

        /// <summary>
        /// Maps the newly selected tab to IsEyeTimeMeasurementsDisplayed by its header text. The
        /// settings handler then swaps Filters slot 0 and rebinds. An empty tab list is skipped,
        /// and a header other than the two known strings changes nothing.
        /// </summary>
        private void TabControl_onTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly selected item is read. Its Header is cast with as, so a
            // non-string header gives null and falls to the default case.
            if (!tabControl.Items.IsEmpty)
                switch ((e.AddedItems[0] as TabItem).Header as string)
                {
                    case "Time":
                        // Writing the setting instead of rebinding here keeps a single path: the
                        // PropertyChanged handler does both the swap and the rebind.
                        userSettingsData.IsEyeTimeMeasurementsDisplayed = true;
                        break;

                    case "Amplitude":
                        userSettingsData.IsEyeTimeMeasurementsDisplayed = false;
                        break;

                    default:
                        break;
                }
        }

        /// <summary>
        /// Central reaction to settings changes. Every recognised property ends in ReBindGrid, and
        /// Mode and IsEyeTimeMeasurementsDisplayed do extra work first. Property names are matched
        /// as literal strings, so renaming a settings property makes its case stop running without
        /// any error.
        /// </summary>
        private void UserSettingsData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Mode":
                    {
                        // Eye mode shows both tabs and puts the matching eye grid into the
                        // selected tab's content. The cast expects each tab's Content to be a
                        // ScrollViewer, whose Content is then replaced.
                        if (userSettingsData.Mode == Modes.Eye)
                        {
                            foreach (TabItem item in tabControl.Items)
                                item.Visibility = Visibility.Visible;

                            ((tabControl.Items[tabControl.SelectedTabIndex] as TabItem).Content as ScrollViewer).Content = userSettingsData.IsEyeTimeMeasurementsDisplayed ? EyeTimeMeasurementsGrid : EyeAmplitudeMeasurementsGrid;
                        }
                        else
                        {
                            // Other modes collapse both tab items and put FilterGrid into the
                            // selected tab's ScrollViewer, so one viewer hosts whichever grid the
                            // mode needs.
                            foreach (TabItem item in tabControl.Items)
                                item.Visibility = Visibility.Collapsed;

                            ((tabControl.Items[tabControl.SelectedTabIndex] as TabItem).Content as ScrollViewer).Content = FilterGrid;
                        }

                        // Runs after the viewer's content is switched, so the refill goes into the
                        // grid that is now on screen.
                        ReBindGrid();

                        break;
                    }

                case "SignalCoding":
                    {
                        // A coding change only refilters; the tile lists themselves are unchanged.
                        ReBindGrid();

                        break;
                    }

                case "IsEyeTimeMeasurementsDisplayed":
                    {
                        // Swaps Filters slot 0 in both themes at once, so a later Theme change
                        // keeps showing the same tab's tiles.
                        if (userSettingsData.IsEyeTimeMeasurementsDisplayed)
                        {
                            Filters_Dark[0] = timeMeasurements_Dark;
                            Filters_Light[0] = timeMeasurements_Light;
                        }
                        else
                        {
                            Filters_Dark[0] = amplitudeMeasurements_Dark;
                            Filters_Light[0] = amplitudeMeasurements_Light;
                        }

                        // In Eye mode this refills the grid chosen by the same flag. In other
                        // modes it refills FilterGrid, and slot 0 is not read.
                        ReBindGrid();

                        break;
                    }

                case "Theme":
                    {
                        // A theme change only switches which list set, Dark or Light, the rebind
                        // reads. The previous theme's tiles are detached by the grid clear.
                        ReBindGrid();

                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Public events re-raised by the private handlers below, passing the original sender and
        /// arguments through.
        /// </summary>
        public event MouseEventHandler OnChannelMouseMove;
        public event GiveFeedbackEventHandler OnChannelGiveFeedback;

        /// <summary>
        /// Forwards the drag feedback event unchanged, and only when a listener exists.
        /// </summary>
        private void Filt_OnChannelGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (OnChannelGiveFeedback != null)
                OnChannelGiveFeedback(sender, e);
        }

        /// <summary>
        /// Forwards the mouse-move event unchanged, and only when a listener exists.
        /// </summary>
        private void Filt_OnChannelMouseMove(object sender, MouseEventArgs e)
        {
            if (OnChannelMouseMove != null)

                OnChannelMouseMove(sender, e);
        }

        /// <summary>
        /// Raised by Filt_OnRemoveMeasurementClick with the tile as sender and false as the flag.
        /// </summary>
        public event Action<object, bool> OnRemoveMeasurementClick;

		/// <summary>
		/// Public event for Add
		/// </summary>
		public event Action<object, bool> OnAddMeasurementClick;

		/// <summary>
		/// Signature for the priority event, which carries the tile itself instead of an object
		/// sender.
		/// </summary>
		public delegate void MeasurementPriorityActionHandler(UCMeasurement measurement);

		/// <summary>
		/// Raised in place of OnAddMeasurementClick when the clicked tile's TakePriorityAction is
		/// true.
		/// </summary>
		public event MeasurementPriorityActionHandler OnMeasurementPriorityActionTaken;

		/// <summary>
		/// public event for mouse click
		/// </summary>
		public event Action<object> OnMeasurementMouseClicked;

		/// <summary>
		/// Relay for a tile's add click. Senders that are not UCMeasurement are ignored. A tile
		/// with TakePriorityAction raises OnMeasurementPriorityActionTaken whatever selected is.
		/// Otherwise the add event fires only when selected is true, so an add notification
		/// carrying false is dropped. Example: TakePriorityAction false and selected true raise
		/// OnAddMeasurementClick(sender, true).
		/// </summary>
		private void Filt_OnAddMeasurementClick(object sender, bool selected)
		{
			if (sender is UCMeasurement uc)
			{
				if (uc.TakePriorityAction)
				{
					OnMeasurementPriorityActionTaken?.Invoke(uc);
				}
				else if (selected)
				{
					OnAddMeasurementClick?.Invoke(sender, selected);
				}
			}
		}

        /// <summary>
        /// Relay for a tile's remove click. It forwards only when selected is false and always
        /// passes false on; a call with true is dropped.
        /// </summary>
        private void Filt_OnRemoveMeasurementClick(object sender, bool selected)
        {
            if (!selected)

                OnRemoveMeasurementClick?.Invoke(sender, false);
        }

        /// <summary>
        /// Raised by ChannelTabView_OnSimClick with the original sender and arguments.
        /// </summary>
        public event RoutedEventHandler OnSimClick;

        private void ChannelTabView_OnSimClick(object sender, RoutedEventArgs e)
        {
            if (OnSimClick != null)
                OnSimClick(sender, e);
        }

        /// <summary>
        /// Raised by ChannelTabView_OnChannelClick with the original sender and arguments.
        /// </summary>
        public event RoutedEventHandler OnChannelClick;

        private void ChannelTabView_OnChannelClick(object sender, RoutedEventArgs e)
        {
            if (OnChannelClick != null)
                OnChannelClick(sender, e);
        }

        /// <summary>
        /// Raised by MLHyperLink_OnActionTriggered.
        /// </summary>
        public event EventHandler OnSignalSettingClick;

        /// <summary>
        /// Passes this panel as the sender instead of the original one, so listeners see the panel
        /// rather than the link.
        /// </summary>
        private void MLHyperLink_OnActionTriggered(object sender, EventArgs e)
        {
            if (OnSignalSettingClick != null)
                OnSignalSettingClick(this, e);
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Does nothing. Calling it changes neither the settings nor the tiles.
        /// </summary>
        public void Save()
        {
            //saving here is not necessary
        }

        #endregion

        /// <summary>
        /// Lets a parent see mouse-down on the tab control in the preview (tunnelling) phase,
        /// before the tabs handle it.
        /// </summary>
        public event System.Windows.Input.MouseButtonEventHandler OnMLTabPreviewMouseDown;

        /// <summary>
        /// Forwards the preview mouse-down unchanged when a listener exists.
        /// </summary>
        private void tabControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OnMLTabPreviewMouseDown != null)
                OnMLTabPreviewMouseDown(sender, e);
        }

        /// <summary>
        /// MainController is fetched here rather than in the constructor. In WPF, Loaded can fire
        /// more than once, for example when the control is re-added to the tree; each time the
        /// controller is fetched again and both bindings are replaced.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            mainController = MainController.GetManager();

            // The covering border's Visibility follows the IsVisible of the device panel's apply
            // button, through the app's converter. FallbackValue Visible applies when the binding
            // cannot produce a value, so in that case the border is shown.
            brdDisabled.SetBinding(Border.VisibilityProperty,
                new Binding
                {
                    Source = mainController.DevicePropertiesPanelObj.ConfigSettings.btnApplyDeviceChanges,
                    Path = new PropertyPath("IsVisible"),
                    Converter = App.Context.VisibilityToHiddenConverter,
                    FallbackValue = Visibility.Visible
                });

            // Enables or disables the whole panel from IsMeasurementsPanelEnabled on the shared
            // Controls object. In WPF a disabled parent disables its children, so every tile
            // follows this value.
            SetBinding(IsEnabledProperty, new Binding
            {
                Source = App.Context.Controls,
                Path = new PropertyPath("IsMeasurementsPanelEnabled")
            });
        }
    }
}
