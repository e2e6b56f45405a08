/*
 * A popup that chooses how the clock is sourced and publishes the result as a frequency through
 * OnClockModeChanged. When the bypass toggle is checked, the source is an external reference,
 * entered either as a frequency or as a divisor of LineRate, picked in a combobox; when it is
 * unchecked, the source is ClockBypassFrequency. Input sits in string dependency properties bound
 * from the XAML, and the Show* flags decide which fields are visible. Switching the combobox
 * converts between the frequency and divisor fields using LineRate. ApplyLinerate parses the
 * active field and raises the event; it is called from the apply button, which also closes popups,
 * and from the Return key.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DSOGraphManager;
using ComboBox = ML.MLComboBox;
using TextBox = ML.MLTextBox;
using MessageBox = System.Windows.MessageBox;
using Label = System.Windows.Controls.Label;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for UCDSOClockSelectionPopup.xaml
    /// </summary>
    public partial class UCDSOClockSelectionPopup : UserControl
    {
        #region "Constants"
        private const string MESSAGEBINDING = "Message";
        /// <summary>
        /// Raised with the parsed frequency text as entered, or in "Rate /" mode the frequency worked
        /// out from the divisor, with no unit conversion applied.
        /// </summary>
        public delegate void ClockModeChangedEventHandler(double clockFrequency);
        /// <summary>
        /// Raised only from ApplyLinerate, and only when the active field parses.
        /// </summary>
        public event ClockModeChangedEventHandler OnClockModeChanged;
        #endregion

        #region "Objection Initialization"
        public static readonly DependencyProperty SelectedClockReferenceProperty = DependencyProperty.Register("SelectedClockReference", typeof(string), typeof(UCDSOClockSelectionPopup));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(UCDSOClockSelectionPopup));
        /// <summary>
        /// This default matches the label set when the bypass toggle is checked; unchecking
        /// replaces it with "Sampling Frequency".
        /// </summary>
        public static readonly DependencyProperty InputFrequencyLabelProperty = DependencyProperty.Register("InputFrequencyLabel", typeof(string), typeof(UCDSOClockSelectionPopup), new PropertyMetadata("External Reference"));

        public static readonly DependencyProperty ShowExternalRefComboboxProperty = DependencyProperty.Register("ShowExternalRefCombobox", typeof(bool), typeof(UCDSOClockSelectionPopup));
        public static readonly DependencyProperty ShowInputFrequencyProperty = DependencyProperty.Register("ShowInputFrequency", typeof(bool), typeof(UCDSOClockSelectionPopup));
        public static readonly DependencyProperty ShowClockRateOverProperty = DependencyProperty.Register("ShowClockRateOver", typeof(bool), typeof(UCDSOClockSelectionPopup));

        public static readonly DependencyProperty ClockFrequencyProperty = DependencyProperty.Register("ClockFrequency", typeof(string), typeof(UCDSOClockSelectionPopup));
        public static readonly DependencyProperty ClockRateOverProperty = DependencyProperty.Register("ClockRateOver", typeof(string), typeof(UCDSOClockSelectionPopup));
        public static readonly DependencyProperty ClockBypassFrequencyProperty = DependencyProperty.Register("ClockBypassFrequency", typeof(string), typeof(UCDSOClockSelectionPopup), new PropertyMetadata("69.097222"));

        #endregion
        #region "Properties"
        public string SelectedClockReference
        {
            get { return (string)GetValue(SelectedClockReferenceProperty); }
            set { SetValue(SelectedClockReferenceProperty, value); }
        }
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        public string InputFrequencyLabel
        {
            get { return (string)GetValue(InputFrequencyLabelProperty); }
            set { SetValue(InputFrequencyLabelProperty, value); }
        }
        public bool ShowExternalRefCombobox
        {
            get { return (bool)GetValue(ShowExternalRefComboboxProperty); }
            set { SetValue(ShowExternalRefComboboxProperty, value); }
        }

        public bool ShowInputFrequency
        {
            get { return (bool)GetValue(ShowInputFrequencyProperty); }
            set { SetValue(ShowInputFrequencyProperty, value); }
        }
        public bool ShowClockRateOver
        {
            get { return (bool)GetValue(ShowClockRateOverProperty); }
            set { SetValue(ShowClockRateOverProperty, value); }
        }
        public string ClockFrequency
        {
            get { return (string)GetValue(ClockFrequencyProperty); }
            set { SetValue(ClockFrequencyProperty, value); }
        }
        public string ClockRateOver
        {
            get { return (string)GetValue(ClockRateOverProperty); }
            set { SetValue(ClockRateOverProperty, value); }
        }
        public string ClockBypassFrequency
        {
            get { return (string)GetValue(ClockBypassFrequencyProperty); }
            set { SetValue(ClockBypassFrequencyProperty, value); }
        }
        /// <summary>
        /// Nothing in this control sets it; while it is 0, every conversion below yields 0 because
        /// each multiplies it by 1000.
        /// </summary>
        public double LineRate { get; set; }

        /// <summary>
        /// Both entries are compared as literal strings in ApplyLinerate and in the selection
        /// handler, so editing the text changes which branch runs. The list becomes the combobox
        /// ItemsSource only on Loaded.
        /// </summary>
        public List<string> ExternalReferences = new List<string>() { "Freq (MHz)", "Rate /" };

        #endregion

        #region "Constructors"
        public UCDSOClockSelectionPopup()
        {
            InitializeComponent();

            // Using itself as the data context lets the XAML bind to the dependency properties
            // declared above.
            DataContext = this;

            cb_ExternalRef.SelectedIndex = 0;
        }
        #endregion

        #region "Events"
        private void btn_applyLinerate_Click(object sender, RoutedEventArgs e)
        {
            ApplyLinerate();
            // Closes every open popup, not only this one, after applying; the Return key path in
            // ComboBox_KeyUp applies without closing anything.
            ML.MLPopupManager.getManager().CloseAll(false);
        }

        private void ComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ApplyLinerate();
            }
        }

        /// <summary>
        /// Checked toggle sends ClockFrequency, the external reference, or with "Rate /" selected
        /// the frequency worked out from ClockRateOver as a mode change does; unchecked sends
        /// ClockBypassFrequency. Text that fails to parse, or a zero divisor, is ignored: no event
        /// is raised and no message is shown.
        /// </summary>
        private void ApplyLinerate()
        {
            try
            {
                double value = 0;
                // IsChecked is a nullable bool; reading Value assumes the toggle is never in its
                // indeterminate state.
                if (tbtnExtBypass.IsChecked.Value)
                {
                    if (SelectedClockReference == "Rate /")
                    {
                        // Worked example: LineRate 10 and ClockRateOver "4" send 10 * 1000 / 4 =
                        // 2500. The non-zero check stops a "0" divisor from producing infinity.
                        if (double.TryParse(ClockRateOver, out value) && value != 0)
                            OnClockModeChanged?.Invoke((LineRate * 1000) / value);
                    }
                    else if (double.TryParse(ClockFrequency, out value))
                        OnClockModeChanged?.Invoke(value);
                }
                else
                {
                    // double.TryParse without a culture argument parses with the current culture's
                    // decimal separator.
                    if (double.TryParse(ClockBypassFrequency, out value))
                        OnClockModeChanged?.Invoke(value);
                }
            }
            catch
            {
                MessageBox.Show("Please enter a valid rate!");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cb_ExternalRef.ItemsSource = ExternalReferences;
            // The separator takes the shade opposite to the theme: white on the Light theme, black
            // on any other.
            Sep.SeparatorColor = (App.Context.UserSettings.Theme == ML.MLThemes.Themes.Light) ? Brushes.White : Brushes.Black;
        }
        private void cb_ExternalRef_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            double frequency = 0;
            double rateOver = 0;

            // The selected text becomes SelectedClockReference, which ApplyLinerate later compares
            // against the same two literals.
            SelectedClockReference = cb_ExternalRef.SelectedItem.ToString();

            // A failed parse leaves the value at 0, so the zero checks below skip the conversion
            // and the other field keeps its old text.
            double.TryParse(ClockFrequency, out frequency);
            double.TryParse(ClockRateOver, out rateOver);

            if (SelectedClockReference == "Freq (MHz)")
            {
                ShowClockRateOver = false;
                ShowInputFrequency = true;

                // Switching to frequency mode fills ClockFrequency from the divisor: LineRate 10
                // with ClockRateOver "4" gives "2500".
                if (!string.IsNullOrEmpty(ClockRateOver) && rateOver != 0)
                {
                    ClockFrequency = ((LineRate * 1000) / rateOver).ToString();
                }
            }
            else if (SelectedClockReference == "Rate /")
            {
                ShowClockRateOver = true;
                ShowInputFrequency = false;

                // The reverse uses the same formula, so with LineRate 10 a ClockFrequency of 2500
                // becomes a divisor of 4. Switching back and forth round-trips up to
                // floating-point rounding.
                if (!string.IsNullOrEmpty(ClockFrequency) && frequency != 0)
                {
                    ClockRateOver = ((LineRate * 1000) / frequency).ToString();
                }
            }
        }
        private void tbtnExtBypass_Checked(object sender, RoutedEventArgs e)
        {
            // Checked shows the frequency field and the reference combobox. ShowClockRateOver is
            // not touched here, so the divisor field keeps whatever visibility the combobox
            // handler last gave it.
            InputFrequencyLabel = "External Reference";
            ShowInputFrequency = true;
            ShowExternalRefCombobox = true;
        }

        private void tbtnExtBypass_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecked hides both and relabels the input as a sampling frequency; ApplyLinerate
            // then sends ClockBypassFrequency.
            InputFrequencyLabel = "Sampling Frequency";
            ShowInputFrequency = false;
            ShowExternalRefCombobox = false;
        }
        #endregion
    }
}
