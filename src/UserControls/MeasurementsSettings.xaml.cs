/*
 * Dialog content for editing the target BER, the target SER and the percentage used for eye levels
 * in the device configuration. On load it binds the controls to
 * App.Context.DSODevice.ConfigurationData and then selects the stored target BER in a power-of-ten
 * list. Apply parses each box, writes only the values that parse, sets ApplyClicked and closes the
 * hosting window. Cancel writes the stored values back into the controls before closing. Both
 * buttons expect the control's Parent to be an MLChromelessWindow.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ML;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for MeasurementSettings.xaml
    /// </summary>
    public partial class MeasurementsSettings : UserControl, IComponentConnector
    {
        /// <summary>
        /// Set only by Apply, so the opener can read it after the window closes to tell an applied
        /// close from a cancelled one.
        /// </summary>
        public bool ApplyClicked;

        private double _applyCancelHeight;

        /// <summary>
        /// Fifteen powers of ten, from 1E-1 to 1E-15, written in the same "1E" + exponent form that
        /// GetTargetBERInCorrectFormat produces, so a stored 1E-6 selects the entry "1E-6".
        /// </summary>
        private ObservableCollection<string> TargetBERValues = new ObservableCollection<string>
        {
            "1E-1",
            "1E-2",
            "1E-3",
            "1E-4",
            "1E-5",
            "1E-6",
            "1E-7",
            "1E-8",
            "1E-9",
            "1E-10",
            "1E-11",
            "1E-12",
            "1E-13",
            "1E-14",
            "1E-15"
        };

        private int currentSelectedIndex = -1;

        public MeasurementsSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Log10 gives -6 for 1E-6, producing "1E-6". A value that is not an exact power of ten
        /// gives a fractional exponent, for example 5E-6 gives about "1E-5.30103", which matches no
        /// list entry.
        /// </summary>
        private string GetTargetBERInCorrectFormat()
        {
            double exponent = System.Math.Log10(App.Context.DSODevice.ConfigurationData.TargetBER);
            return "1E" + exponent;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cmbTargetBER.ItemsSource = TargetBERValues;
            cmbTargetBER.SetBinding(MLComboBox.SelectedItemProperty,
                          new System.Windows.Data.Binding("TargetBER")
                          {
                              Source = App.Context.DSODevice.ConfigurationData
                          });
            cmbTargetBER.SetBinding(MLComboBox.ComboboxTextProperty,
                new System.Windows.Data.Binding("TargetBER")
                {
                    Source = App.Context.DSODevice.ConfigurationData
                });
            tbTargetSER.SetBinding(MLTextBox.TextBoxContentProperty,
                new System.Windows.Data.Binding("TargetSER")
                {
                    Source = App.Context.DSODevice.ConfigurationData
                });
            tbPercentageAroundEye.SetBinding(MLTextBox.TextBoxContentProperty,
                new System.Windows.Data.Binding("PercentUIForLevels")
                {
                    Source = App.Context.DSODevice.ConfigurationData.MeasConfiguration
                });

            // These assignments come after the bindings are set, so the control shows the
            // formatted string, which matches an entry of TargetBERValues.
            string targetBERText = GetTargetBERInCorrectFormat();
            cmbTargetBER.SelectedItem = targetBERText;
            cmbTargetBER.ComboboxText = targetBERText;

            currentSelectedIndex = cmbTargetBER.SelectedIndex;
        }

        private void btnApply_OnClick(object sender, RoutedEventArgs e)
        {
            double targetBER, targetSER;
            int percentUIEye;
            // With its default number styles, double.TryParse accepts exponent text such as
            // "1E-9", using the current culture. A box that fails to parse leaves its stored
            // setting unchanged, while the others are still applied.
            if (double.TryParse(cmbTargetBER.ComboboxText, out targetBER))
            {
                App.Context.DSODevice.ConfigurationData.TargetBER = targetBER;
            }

            if (double.TryParse(tbTargetSER.TextBoxContent, out targetSER))
            {
                App.Context.DSODevice.ConfigurationData.TargetSER = targetSER;
            }

            // The text must be a whole number; for example "12.5" fails int.TryParse and the
            // stored percentage is kept.
            if (int.TryParse(tbPercentageAroundEye.TextBoxContent, out percentUIEye))
            {
                App.Context.DSODevice.ConfigurationData.MeasConfiguration.PercentUIForLevels = percentUIEye;
            }

            ApplyClicked = true;

            ((this.Parent as MLChromelessWindow)).Close();
        }

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            // Every control is rewritten from the stored configuration, so unapplied edits are not
            // left showing.
            string targetBERText = GetTargetBERInCorrectFormat();
            cmbTargetBER.SelectedItem = targetBERText;
            cmbTargetBER.ComboboxText = targetBERText;
            tbTargetSER.TextBoxContent =
                App.Context.DSODevice.ConfigurationData.TargetSER.ToString();
            tbPercentageAroundEye.TextBoxContent =
                App.Context.DSODevice.ConfigurationData.MeasConfiguration.PercentUIForLevels.ToString();
            currentSelectedIndex = cmbTargetBER.SelectedIndex;

            ((this.Parent as MLChromelessWindow)).Close();
        }

        private void cmbTargetBER_OnDropDownClosed(object sender, System.EventArgs e)
        {
            // The selected index is tracked only while grdApplyCancel is not visible.
            if (currentSelectedIndex != cmbTargetBER.SelectedIndex && grdApplyCancel.Visibility != Visibility.Visible)
            {
                currentSelectedIndex = cmbTargetBER.SelectedIndex;
            }
        }
    }
}
