/*
 * A dialog that collects mask measurement settings into a MaskConfig kept in a public field. The
 * mask type combo pushes its selected index through MaskTypeConverter into MaskConfig.MaskType.
 * The text boxes copy their text into the config only when they lose keyboard focus, and each box
 * is matched by its label text. Either button sets DialogResult and closes the window, and the
 * caller then reads maskConfig.
 */
using DSOGen3.Converters;
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace DSOGen3.Measurements.Measurement_Config_Window
{
	/// <summary>
	/// Interaction logic for MaskMeasurementConfig.xaml
	/// </summary>
	public partial class MaskMeasurementConfig : MLChromelessWindow
	{
		public MaskConfig maskConfig;

		public MaskMeasurementConfig()
		{
			InitializeComponent();

			maskConfig = new MaskConfig();

			DataContext = maskConfig;

			cmbMaskType.ItemsSource = Enum.GetValues(typeof(maskType)).Cast<maskType>().ToList();
			// OneWayToSource lets the combo index flow into the config, while config changes never
			// move the combo. The binding is set before SelectedIndex is assigned, so index 0
			// reaches the config.
			cmbMaskType.SetBinding(MLComboBox.SelectedIndexProperty,
				new Binding
				{
					Source = maskConfig,
					Path = new PropertyPath("MaskType"),
					Mode = BindingMode.OneWayToSource,
					UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
					Converter = new MaskTypeConverter()
				});

			cmbMaskType.SelectedIndex = 0;
			// This only fills the box. marginPercent changes only when the box loses focus.
			txtMaskMarginPercent.TextBoxContent = "0";
		}

		private void MLButton_OnClick(object sender, RoutedEventArgs e)
		{
			if ((sender as MLButton).Tag.ToString() == "Ok")
				DialogResult = true;
			else
			{
				DialogResult = false;
			}
			Close();
		}

		private void cmbMaskType_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (e.Delta > 0)
				cmbMaskType.SelectedIndex = ((cmbMaskType.SelectedIndex == 0) ? 0 : (cmbMaskType.SelectedIndex - 1));
			else
				cmbMaskType.SelectedIndex = (cmbMaskType.SelectedIndex + 1) % Enum.GetValues(typeof(maskType)).Cast<maskType>().ToList().Count;
		}

		private void txt_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var textBox = sender as MLTextBox;

			switch (textBox.LabelContent.ToString())
			{
				case "Mask Margin (%)":
					// On text that is not a number focus goes back and marginPercent keeps its old
					// value.
					if (!double.TryParse(textBox.TextBoxContent, out double marginPercent))
					{
						MLMsgBox.Show("Invalid Input");
						textBox.Focus();
						break;
					}
					maskConfig.marginPercent = marginPercent;
					break;
				case "Target Hit Ratio:":
					// Accepts unsigned numbers made of digits, an optional dot and an optional
					// digit-plus-E part. For example, 0.001, 1e-12 and 1.5e-3 pass, while -1 and
					// 1. are rejected.
					if (!Regex.IsMatch(textBox.TextBoxContent, @"^[0-9]*\.?([0-9](E|e)-?)?[0-9]+$"))
					{
						MLMsgBox.Show("Invalid Input");
						textBox.Focus();
						break;
					}
					maskConfig.targetHitRatio = Convert.ToDouble(textBox.TextBoxContent);
					break;
				// Coordinates are stored as raw text with no check. A label that matches no case
				// changes nothing.
				case "X1:":
					maskConfig.x1 = textBox.TextBoxContent;
					break;
				case "X2:":
					maskConfig.x2 = textBox.TextBoxContent;
					break;
				case "X3:":
					maskConfig.x3 = textBox.TextBoxContent;
					break;
				case "X4:":
					maskConfig.x4 = textBox.TextBoxContent;
					break;
				case "X5:":
					maskConfig.x5 = textBox.TextBoxContent;
					break;
				case "X6:":
					maskConfig.x6 = textBox.TextBoxContent;
					break;
				case "Y0:":
					maskConfig.y0 = textBox.TextBoxContent;
					break;
				case "Y1:":
					maskConfig.y1 = textBox.TextBoxContent;
					break;
				case "Y2:":
					maskConfig.y2 = textBox.TextBoxContent;
					break;
				case "Y3:":
					maskConfig.y3 = textBox.TextBoxContent;
					break;
				case "Y4:":
					maskConfig.y4 = textBox.TextBoxContent;
					break;
				case "Y5:":
					maskConfig.y5 = textBox.TextBoxContent;
					break;
				case "Y6:":
					maskConfig.y6 = textBox.TextBoxContent;
					break;
			}
		}
	}
}
