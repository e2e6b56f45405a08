/*
 * A vertical settings panel that switches between electrical and optical input and records the
 * optical choices: a wavelength, an offset and a bandwidth. Each combobox is filled on Loaded from
 * a fixed list of EnumDisplayValue items. Selection handlers copy the chosen item's numeric value
 * into properties the owner reads back. The electrical/optical toggle enables or disables the
 * three optical choosers through bound enable flags and raises ElectricalOpticalSwitch. The
 * bandwidth combobox also accepts typed numbers, which are filtered character by character and
 * committed on Return.
 */
using ML;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using static DSOGen3.Sections.VerticalSettings;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for VerticalSettings.xaml
    /// </summary>
    public partial class VerticalSettings : UserControl
    {
        /// <summary>
        /// These stay null until the user picks or types a value; the wavelength value instead
        /// starts at 0.
        /// </summary>
        double? selectedAOPValue_ = null;
        double? selectedBWValue_ = null;
        double selectedWavelengthValue_ = 0;

        /// <summary>
        /// key is the text shown in the combobox, and val is the number copied out when that item
        /// is selected.
        /// </summary>
        List<EnumDisplayValue> lstWavelength = new List<EnumDisplayValue>() {
            new EnumDisplayValue { key = "850 nm", val = 850 },
            new EnumDisplayValue { key = "1310 nm", val = 1310 },
            new EnumDisplayValue { key = "1550 nm", val = 1550 }
        };

        List<EnumDisplayValue> lstAOPOffset = new List<EnumDisplayValue>() {
            new EnumDisplayValue { key = "0", val = 0 },
            new EnumDisplayValue { key = "3.0103", val = 3.0103 },
            new EnumDisplayValue { key = "6.0206", val = 6.0206 },
            new EnumDisplayValue { key = "12.0412", val = 12.0412 },
            new EnumDisplayValue { key = "20", val = 20 },
            new EnumDisplayValue { key = "26.0206", val = 26.0206 }
        };

        List<EnumDisplayValue> lstOpticalBW = new List<EnumDisplayValue>() {

            new EnumDisplayValue { key = "1.25", val = 1.25 },
            new EnumDisplayValue { key = "2.5", val = 2.5 },
            new EnumDisplayValue { key = "10.3125", val = 10.3125 }

        };

        /// <summary>
        /// All four enable flags default to true, so every chooser is editable until the toggle is
        /// first used.
        /// </summary>
        public static readonly DependencyProperty EnableElectricalOpticalToggleProperty = DependencyProperty.Register("EnableElectricalOpticalToggle", typeof(bool), typeof(VerticalSettings), new PropertyMetadata(true));
        public static readonly DependencyProperty EnableWavelengthSelectionProperty = DependencyProperty.Register("EnableWavelengthSelection", typeof(bool), typeof(VerticalSettings), new PropertyMetadata(true));
        public static readonly DependencyProperty EnableAOPOffsetSelectionProperty = DependencyProperty.Register("EnableAOPOffsetSelection", typeof(bool), typeof(VerticalSettings), new PropertyMetadata(true));
        public static readonly DependencyProperty EnableOpticalBWSelectionProperty = DependencyProperty.Register("EnableOpticalBWSelection", typeof(bool), typeof(VerticalSettings), new PropertyMetadata(true));
        /// <summary>
        /// Unlike the other selections, this one is a dependency property holding the whole item;
        /// the plain SelectedWavelengthValue sits alongside it.
        /// </summary>
        public static readonly DependencyProperty SelectedWavelengthProperty = DependencyProperty.Register("SelectedWavelength", typeof(EnumDisplayValue), typeof(VerticalSettings));

        public bool EnableElectricalOpticalToggle
        {
            get { return (bool)GetValue(EnableElectricalOpticalToggleProperty); }
            set { SetValue(EnableElectricalOpticalToggleProperty, value); }
        }
        public bool EnableWavelengthSelection
        {
            get { return (bool)GetValue(EnableWavelengthSelectionProperty); }
            set { SetValue(EnableWavelengthSelectionProperty, value); }
        }
        public bool EnableAOPOffsetSelection
        {
            get { return (bool)GetValue(EnableAOPOffsetSelectionProperty); }
            set { SetValue(EnableAOPOffsetSelectionProperty, value); }
        }
        public bool EnableOpticalBWSelection
        {
            get { return (bool)GetValue(EnableOpticalBWSelectionProperty); }
            set { SetValue(EnableOpticalBWSelectionProperty, value); }
        }

        public EnumDisplayValue SelectedWavelength
        {
            get { return (EnumDisplayValue)GetValue(SelectedWavelengthProperty); }
            set { SetValue(SelectedWavelengthProperty, value); }
        }

        public double? SelectedAOPValue
        {
            get { return selectedAOPValue_; }
            set { selectedAOPValue_ = value; }
        }

        public double? SelectedBWValue
        {
            get { return selectedBWValue_; }
            set { selectedBWValue_ = value; }
        }

        public double SelectedWavelengthValue
        {
            get { return selectedWavelengthValue_; }
            set { selectedWavelengthValue_ = value; }
        }

        public VerticalSettings()
        {
            InitializeComponent();
            // The whole control's IsEnabled follows IsVerticalSettingsEnabled on
            // App.Context.Controls one way, so nothing set here flows back.
            SetBinding(VerticalSettings.IsEnabledProperty, new Binding("IsVerticalSettingsEnabled") { Source = App.Context.Controls, Mode = BindingMode.OneWay });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cmbWavelength.ItemsSource = lstWavelength;
            cmbAOPOffset.ItemsSource = lstAOPOffset;
            cmbOpticalBW.ItemsSource = lstOpticalBW;
        }

        public event ElectricalOpticalEventHandler ElectricalOpticalSwitch;

        /// <summary>
        /// Checked locks the optical choosers and raises the event with false; Unchecked unlocks
        /// them and passes true. The event's bool therefore equals the editable state, not the
        /// toggle's IsChecked.
        /// </summary>
        private void tbtnElectricalOptical_Checked(object sender, RoutedEventArgs e)
        {
            UpdateControlsEditMode(false);
            ElectricalOpticalSwitch?.Invoke(this, false);
        }

        private void tbtnElectricalOptical_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateControlsEditMode(true);
            ElectricalOpticalSwitch?.Invoke(this, true);
        }

        /// <summary>
        /// Public, so the owner can set the three chooser flags without raising
        /// ElectricalOpticalSwitch.
        /// </summary>
        public void UpdateControlsEditMode(bool editable)
        {
            EnableWavelengthSelection = editable;
            EnableAOPOffsetSelection = editable;
            EnableOpticalBWSelection = editable;
        }

        private void ddlWavelength_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            // A selection change that only removes an item leaves both stored wavelength values as
            // they were.
            if (e.AddedItems.Count > 0)
            {
                SelectedWavelength = (EnumDisplayValue)e.AddedItems[0];
                SelectedWavelengthValue = SelectedWavelength.val;
            }
        }

        private void cmbAOPOffset_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                SelectedAOPValue = (e.AddedItems[0] as EnumDisplayValue).val;
            }
        }

        private void cmbOpticalBW_OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Picking a preset replaces any value typed earlier in the bandwidth box;
                // whichever action comes last wins.
                SelectedBWValue = (e.AddedItems[0] as EnumDisplayValue).val;
            }
        }

        /// <summary>
        /// Return commits typed text that is not one of the presets, read with a dot as the decimal
        /// separator whatever the regional setting. Empty text sets the bandwidth to null.
        /// </summary>
        private void cmbOpticalBW_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Example: typing "2.5" then Return stores 2.5 even where the regional setting
                // uses a comma.
                SelectedBWValue = string.IsNullOrEmpty(cmbOpticalBW.ComboboxText) ? null : (double?)Convert.ToDouble(cmbOpticalBW.ComboboxText, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Each new character is tested appended to the current text. For example, "10" plus "."
        /// passes, "10." plus another "." fails, and a leading "." fails because at least one digit
        /// must come first.
        /// </summary>
        private void cmbOpticalBW_OnTextInputChanged(object sender, TextCompositionEventArgs e)
        {
            // Check if the full input matches the regex
            if (!Regex.IsMatch((string.IsNullOrEmpty(cmbOpticalBW.ComboboxText) ? "" : cmbOpticalBW.ComboboxText) + e.Text, "^[0-9]+[.]?[0-9]*$"))
            {
                e.Handled = true; // Prevent invalid input
            }
        }

        /// <summary>
        /// Shared item type for all three lists; it is also the type held by SelectedWavelength.
        /// </summary>
        public class EnumDisplayValue
        {
            public string key { get; set; }
            public double val { get; set; }
        }

        /// <summary>
        /// Handler signature for ElectricalOpticalSwitch; the toggle handlers show what the bool
        /// carries.
        /// </summary>
        public delegate void ElectricalOpticalEventHandler(object sender, bool isChecked);
    }
}
