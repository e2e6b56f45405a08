/*
 * Lets the user choose the operation mode with five mode buttons, turn grid lines on or off for
 * every graph, and request an auto-scale. On load it enables itself from a shared controls flag,
 * binds each button's checked state to UserSettings.Mode, and sets the button icons. The binding
 * and the check handler form a loop through the shared settings: Mode drives which button appears
 * checked, and checking a button writes that button's Tag back as Mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DSOGen3.UserControls;
using DSOGraphManager;
using ML;

namespace DSOGen3.Sections
{
    /// <summary>
    ///     Interaction logic for OtherSettings.xaml
    /// </summary>
    public partial class OtherSettings
    {
        #region Private Members

        /// <summary>
        /// Read once when the control is created. The mode handler writes to this instance, while
        /// the bindings read App.Context.UserSettings when the control loads.
        /// </summary>
        private readonly UserSettings userSettingsData = App.Context.UserSettings;

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes control
        /// </summary>
        public OtherSettings()
        {
            InitializeComponent();

            DataContext = App.Context;
        }

        #endregion

        public event EventHandler OnAutoScaleButtonPressed;

        #region Event Methods

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SetBinding(IsEnabledProperty, new Binding("IsOtherSettingsEnabled") { Source = App.Context.Controls });
            InitializeButtonsBindings();

            ChangeVisual(App.Context.UserSettings.Theme);
        }

        #endregion

        /// <summary>
        /// All five buttons bind to the same Mode property, each passing its own Tag as the
        /// converter parameter. This lets the converter treat a button as checked only when its Tag
        /// matches the current mode. It reads Tags that exist only after InitializeComponent.
        /// </summary>
        public void InitializeButtonsBindings()
        {
            btnEyeMode.SetBinding(OperationModeButton.RadioButtonIsCheckedProperty,
                new Binding("Mode")
                {
                    Source = App.Context.UserSettings,
                    Converter = App.Context.BoolToModesConverter,
                    ConverterParameter = btnEyeMode.Tag
                });
            btnPatternMode.SetBinding(OperationModeButton.RadioButtonIsCheckedProperty,
                new Binding("Mode")
                {
                    Source = App.Context.UserSettings,
                    Converter = App.Context.BoolToModesConverter,
                    ConverterParameter = btnPatternMode.Tag
                });
            btnSParamMode.SetBinding(OperationModeButton.RadioButtonIsCheckedProperty,
                new Binding("Mode")
                {
                    Source = App.Context.UserSettings,
                    Converter = App.Context.BoolToModesConverter,
                    ConverterParameter = btnSParamMode.Tag
                });
            btnFreqMode.SetBinding(OperationModeButton.RadioButtonIsCheckedProperty,
                new Binding("Mode")
                {
                    Source = App.Context.UserSettings,
                    Converter = App.Context.BoolToModesConverter,
                    ConverterParameter = btnFreqMode.Tag
                });
            btnJitterMode.SetBinding(OperationModeButton.RadioButtonIsCheckedProperty,
                new Binding("Mode")
                {
                    Source = App.Context.UserSettings,
                    Converter = App.Context.BoolToModesConverter,
                    ConverterParameter = btnJitterMode.Tag
                });
        }

        /// <summary>
        /// Only a button that becomes checked writes Mode, so unchecking the previously active
        /// button does not overwrite the new mode. The sender must be an OperationModeButton whose
        /// Tag is a Modes value; otherwise the code fails with a null reference or an invalid cast.
        /// </summary>
        private void RadioButtonMode_OnIsCheckedChanged(object sender, bool value)
        {
            var button = sender as OperationModeButton;
            if (button.RadioButtonIsChecked)
                userSettingsData.Mode = (Modes)button.Tag;
        }

        /// <summary>
        /// Ignores its argument and builds paths from the current ImagePrefix and ImageSuffix. For
        /// example, prefix "P/" and suffix "W" give "P/Operations/Eye_Icon_W.png". Enabled and
        /// hover images share a path, and disabled images always use the fixed "_G" file.
        /// </summary>
        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            btnEyeMode.ToggleEnabledImage = App.Context.Controls.ImagePrefix + "Operations/Eye_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnEyeMode.ToggleDisabledImage = App.Context.Controls.ImagePrefix + "Operations/Eye_Icon_G.png";
            btnEyeMode.ToggleHoverImage = App.Context.Controls.ImagePrefix + "Operations/Eye_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnPatternMode.ToggleEnabledImage = App.Context.Controls.ImagePrefix + "Operations/Pat_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnPatternMode.ToggleDisabledImage = App.Context.Controls.ImagePrefix + "Operations/Pat_Icon_G.png";
            btnPatternMode.ToggleHoverImage = App.Context.Controls.ImagePrefix + "Operations/Pat_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnSParamMode.ToggleEnabledImage = App.Context.Controls.ImagePrefix + "Operations/S21_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnSParamMode.ToggleDisabledImage = App.Context.Controls.ImagePrefix + "Operations/S21_Icon_G.png";
            btnSParamMode.ToggleHoverImage = App.Context.Controls.ImagePrefix + "Operations/S21_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnFreqMode.ToggleEnabledImage = App.Context.Controls.ImagePrefix + "Operations/Freq_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnFreqMode.ToggleDisabledImage = App.Context.Controls.ImagePrefix + "Operations/Freq_Icon_G.png";
            btnFreqMode.ToggleHoverImage = App.Context.Controls.ImagePrefix + "Operations/Freq_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnJitterMode.ToggleEnabledImage = App.Context.Controls.ImagePrefix + "Operations/Jit_Icon_" + App.Context.Controls.ImageSuffix + ".png";
            btnJitterMode.ToggleDisabledImage = App.Context.Controls.ImagePrefix + "Operations/Jit_Icon_G.png";
            btnJitterMode.ToggleHoverImage = App.Context.Controls.ImagePrefix + "Operations/Jit_Icon_" + App.Context.Controls.ImageSuffix + ".png";
        }

        /// <summary>
        /// Returns without effect when there is no manager yet. Each graph's GraphManager is cast
        /// with "as", so a manager that is not a SciGraph yields null and the assignment throws.
        /// </summary>
        private void GridLinesSwitch(bool drawLines)
        {
            if (MainController.GetManager() == null)
                return;

            foreach (var g in MainController.GetManager().GraphDictObj.Values)
                (g.GraphManager as SciGraph).DrawLines = drawLines;
        }

        private void chkbxGridLines_OnCheck(object sender, RoutedEventArgs e)
        {
            GridLinesSwitch(true);
        }

        private void chkbxGridLines_OnUnCheck(object sender, RoutedEventArgs e)
        {
            GridLinesSwitch(false);
        }

        private void btnAutoScale_OnClick(object sender, RoutedEventArgs e)
        {
            // The null-conditional call makes the click a no-op when nothing is subscribed.
            OnAutoScaleButtonPressed?.Invoke(sender, e);
        }
    }
}
