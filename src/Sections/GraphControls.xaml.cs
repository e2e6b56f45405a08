/*
 * Holds the graph toolbar: it turns clicks on its image buttons into public events that carry the
 * clicked button as sender, and keeps the five analysis-mode buttons mutually exclusive. Each mode
 * button's click handler first clears the other four buttons and then toggles its own, so at most
 * one mode is selected at any time. OnButtonSelectionChanged turns a newly selected button's
 * caption into FilterMode and writes the result into the shared App.Context.UserSettings.Mode.
 * ChangeVisual and the markers toggle choose icon paths from the Dark or Light image folders.
 */
using ML;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for GraphControls.xaml
    /// </summary>
    public partial class GraphControl : UserControl, IMLVisual
    {
        /// <summary>
        /// The Dependency Property for FilterMode
        /// </summary>
        public static readonly DependencyProperty FilterModeProperty =
            DependencyProperty.Register("FilterMode", typeof(Modes), typeof(GraphControl),
                new PropertyMetadata(Modes.None));

        /// <summary>
        /// Gets or sets a value indicating which filter Mode is selected
        /// </summary>
        public Modes FilterMode
        {
            // Defaults to Modes.None until a mode button reports that it has been selected.
            get { return (Modes)GetValue(FilterModeProperty); }
            set { SetValue(FilterModeProperty, value); }
        }

        public event EventHandler OnClearGraph;
        public event EventHandler OnResetZoomGraph;
        /// <summary>
        /// Raised only from the markers toggle handler, and always with null event args, so
        /// listeners must not read e.
        /// </summary>
        public event EventHandler OnClickMarker;
        public event EventHandler OnHistogramClick;
        public delegate void ToggleButtonEventHandler(object sender, bool value);
        /// <summary>
        /// The bool is true when pan mode is being turned on; Graph's
        /// GraphControls_OnHandButtonClicked maps true to MouseToolType.Pan and false to None.
        /// </summary>
        public event ToggleButtonEventHandler OnHandButtonClicked;
        public GraphControl()
        {
            InitializeComponent();
            // Pointing DataContext at the control itself lets bindings in its markup reach its own
            // properties, such as FilterMode.
            this.DataContext = this;
        }

        private void btnClear_OnActionTriggered(object sender, EventArgs e)
        {
            OnClearGraph?.Invoke(sender, e);
        }

        private void btnResetZoom_OnActionTriggered(object sender, EventArgs e)
        {
            OnResetZoomGraph?.Invoke(sender, e);
        }

        private void btnEyeMode_OnClick(object sender, RoutedEventArgs e)
        {
            // The other four buttons are cleared before this button toggles, so clicking Eye while
            // Pat is selected leaves only Eye selected. Clicking Eye again deselects it and leaves
            // no mode button selected.
            btnPatternMode.Selected = false;
            btnSParamMode.Selected = false;
            btnFreqMode.Selected = false;
            btnJitterMode.Selected = false;


            if (btnEyeMode.Selected)
            {
                this.btnEyeMode.Selected = false;
            }
            else
            {
                this.btnEyeMode.Selected = true;
            }
        }

        private void btnPatternMode_OnClick(object sender, RoutedEventArgs e)
        {
            btnEyeMode.Selected = false;
            btnSParamMode.Selected = false;
            btnFreqMode.Selected = false;
            btnJitterMode.Selected = false;

            if (btnPatternMode.Selected)
            {
                this.btnPatternMode.Selected = false;
            }
            else
            {
                this.btnPatternMode.Selected = true;
            }
        }

        private void btnSParamMode_OnClick(object sender, RoutedEventArgs e)
        {
            btnEyeMode.Selected = false;
            btnPatternMode.Selected = false;
            btnFreqMode.Selected = false;
            btnJitterMode.Selected = false;

            if (btnSParamMode.Selected)
            {
                this.btnSParamMode.Selected = false;
            }
            else
            {
                this.btnSParamMode.Selected = true;
            }
        }

        private void btnFreqMode_OnClick(object sender, RoutedEventArgs e)
        {
            btnEyeMode.Selected = false;
            btnPatternMode.Selected = false;
            btnSParamMode.Selected = false;
            btnJitterMode.Selected = false;

            if (btnFreqMode.Selected)
            {
                this.btnFreqMode.Selected = false;
            }
            else
            {
                this.btnFreqMode.Selected = true;
            }
        }

        private void btnJitterMode_OnClick(object sender, RoutedEventArgs e)
        {
            btnEyeMode.Selected = false;
            btnPatternMode.Selected = false;
            btnSParamMode.Selected = false;
            btnFreqMode.Selected = false;

            if (btnJitterMode.Selected)
            {
                this.btnJitterMode.Selected = false;
            }
            else
            {
                this.btnJitterMode.Selected = true;
            }
        }

        /// <summary>
        /// The caption decides the mode. A null Content selects Eye and returns before the settings
        /// are written, whatever the selected flag is. A known string caption sets the mode only
        /// when selected is true, so deselection events keep the last mode. Unknown or non-string
        /// content also leaves FilterMode as it was.
        /// </summary>
        private void OnButtonSelectionChanged(object sender, bool selected)
        {
            Button button = sender as Button;

            if (button != null)
            {
                // null checks
                if (button.Content == null)
                {
                    FilterMode = Modes.Eye;
                    return;
                }

                string contentString = button.Content as string;
                if (contentString != null)
                {
                    switch (contentString)
                    {
                        case "Eye":
                            {
                                if (selected)
                                    FilterMode = Modes.Eye;
                                break;
                            }
                        case "Pat":
                            {
                                if (selected)
                                    FilterMode = Modes.Pat;
                                break;
                            }
                        case "S21":
                            {
                                if (selected)
                                    FilterMode = Modes.S21;
                                break;
                            }
                        case "Freq":
                            {
                                if (selected)
                                    FilterMode = Modes.Freq;
                                break;
                            }
                        case "Jit":
                            {
                                if (selected)
                                    FilterMode = Modes.Jit;
                                break;
                            }
                    }
                }
                // The settings write runs for every Button sender that reaches this point, even
                // when FilterMode did not change. For example, the Eye button's deselection while
                // Pat is being selected writes the old mode back, and then Pat's selection writes
                // Modes.Pat.
                App.Context.UserSettings.Mode = FilterMode;
            }
        }

        public event EventHandler OnScreenshotTriggered;

        private void btnScreenshot_OnActionTriggered(object sender, EventArgs e)
        {
            OnScreenshotTriggered?.Invoke(sender, e);
        }

        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            // Only Dark gets the dark icon set; every other theme value falls through to the Light
            // folder.
            if (visualStyle == MLThemes.Themes.Dark)
            {
                btnClear.ImagePath = "/Images/Dark/clear.png";
                btnResetZoom.ImagePath = "/Images/Dark/zoom_out.png";
                btnScreenshot.ImagePath = "/Images/Dark/Screenshot_Icon.png";
                btnMarkers.ToggleEnabledImage = "/Images/Dark/Coordinates_Disabled.png";
                btnMarkers.ToggleDisabledImage = "/Images/Dark/Coordinates_Disabled.png";
                // The checked and unchecked branches assign the same hover image, so the toggle
                // state does not change the icon here.
                if (btnMarkers.ToggleButtonIsChecked)
                {
                    btnMarkers.ToggleHoverImage = "/Images/Dark/Coordinates_Disabled.png";
                }

                else
                {
                    btnMarkers.ToggleHoverImage = "/Images/Dark/Coordinates_Disabled.png";
                }

            }
            else
            {
                btnClear.ImagePath = "/Images/Light/clear.png";
                btnResetZoom.ImagePath = "/Images/Light/zoom_out.png";
                btnScreenshot.ImagePath = "/Images/Light/Screenshot_Icon.png";
                btnMarkers.ToggleEnabledImage = "/Images/Light/Coordinates_Disabled.png";
                btnMarkers.ToggleDisabledImage = "/Images/Light/Coordinates_Disabled.png";
                if (btnMarkers.ToggleButtonIsChecked)
                {
                    btnMarkers.ToggleHoverImage = "/Images/Light/Coordinates_Disabled.png";
                }

                else
                {
                    btnMarkers.ToggleHoverImage = "/Images/Light/Coordinates_Disabled.png";
                }
            }
        }

        public void ChangeVisual(DependencyObject obj, string resourcePath)
        {
        }

        private void btnMarkers_OnToggleButtonChanged(object sender, bool isChecked)
        {
            // Reads the theme from the shared user settings instead of taking it as a parameter,
            // so the hover icon follows whatever theme ChangeVisual last applied only if the
            // settings were updated too.
            if (App.Context.UserSettings.Theme == MLThemes.Themes.Dark)
            {
                if (btnMarkers.ToggleButtonIsChecked)
                {
                    btnMarkers.ToggleHoverImage = "/Images/Dark/Coordinates_Disabled.png";
                }

                else
                {
                    btnMarkers.ToggleHoverImage = "/Images/Dark/Coordinates_Disabled.png";
                }
            }
            else
            {
                if (btnMarkers.ToggleButtonIsChecked)
                {
                    btnMarkers.ToggleHoverImage = "/Images/Light/Coordinates_Disabled.png";
                }

                else
                {
                    btnMarkers.ToggleHoverImage = "/Images/Light/Coordinates_Disabled.png";
                }
            }

            // Raised after the icon update, with the toggle button as sender and with the
            // isChecked value not passed on.
            OnClickMarker?.Invoke(sender, null);

        }

        private void btnHand_OnActionTriggered(object sender, EventArgs e)
        {
            // The icon path itself serves as the pan state, and the match is an exact string
            // comparison using backslashes. While the hand icon is shown, a click swaps to the
            // magnifier and reports true. Any other path, including one written with forward
            // slashes, takes the else branch, which restores the hand icon and reports false.
            if (btnHand.ImagePath == "\\Images\\Dark\\handIcon_Enabled.png")
            {
                btnHand.ImagePath = "\\Images\\Dark\\pngMagnifier.png";
                OnHandButtonClicked?.Invoke(sender, true);
            }
            else
            {
                btnHand.ImagePath = "\\Images\\Dark\\handIcon_Enabled.png";
                OnHandButtonClicked?.Invoke(sender, false);
            }
        }

        /// <summary>
        /// Passes the click on unchanged; this class keeps no histogram state of its own.
        /// </summary>
        private void btnHistogram_OnActionTriggered(object sender, EventArgs e)
        {
            OnHistogramClick?.Invoke(sender, e);
        }
    }
}
