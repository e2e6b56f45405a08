/*
 * Lets the user pick up to eight channels with toggle switches and keeps the choice in two forms:
 * ChannelIdentifier, a 16-character string of '0'/'1' flags whose first eight positions match the
 * switches, and EnabledChannels, an integer bitmask keyed by each channel's ActualIndex. The
 * switch handler rebuilds both values from the switches and shows the Apply/Cancel controls.
 * UpdateButtonsState pushes ChannelIdentifier back onto the switches, and UpdateChannelIdentifier
 * rebuilds the string from a bool array. The per-channel Visible flags follow the device's channel
 * count whenever ChannelCount is set through its property setter.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ML;

namespace DSOGen3
{
	public partial class UCChannelSelectionPopup : UserControl
	{
		/// <summary>
		/// Flag string read by position, where index 0 is channel one. The default selects only
		/// channel one and is padded to 16 characters.
		/// </summary>
		public static readonly DependencyProperty ChannelIdentifierProperty = DependencyProperty.Register(
			"ChannelIdentifier", typeof(string), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = "1000000000000000" });

		public string ChannelIdentifier
		{
			get { return (string) GetValue(ChannelIdentifierProperty); }
			set { SetValue(ChannelIdentifierProperty, value); }
		}

		/// <summary>
		/// Every channel starts enabled. Nothing in this control writes the Enabled flags, so they
		/// hold whatever the owner or the XAML sets.
		/// </summary>
		public static readonly DependencyProperty ChannelOneEnabledProperty = DependencyProperty.Register(
			"ChannelOneEnabled", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelOneEnabled
		{
			get { return (bool) GetValue(ChannelOneEnabledProperty); }
			set { SetValue(ChannelOneEnabledProperty, value); }
		}

		public static readonly DependencyProperty ChannelTwoEnabledProperty = DependencyProperty.Register(
			"ChannelTwoEnabled", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelTwoEnabled
		{
			get { return (bool) GetValue(ChannelTwoEnabledProperty); }
			set { SetValue(ChannelTwoEnabledProperty, value); }
		}

		public static readonly DependencyProperty ChannelThreeEnabledProperty = DependencyProperty.Register(
			"ChannelThreeEnabled", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelThreeEnabled
		{
			get { return (bool) GetValue(ChannelThreeEnabledProperty); }
			set { SetValue(ChannelThreeEnabledProperty, value); }
		}

		public static readonly DependencyProperty ChannelFourEnabledProperty = DependencyProperty.Register(
			"ChannelFourEnabled", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelFourEnabled
		{
			get { return (bool) GetValue(ChannelFourEnabledProperty); }
			set { SetValue(ChannelFourEnabledProperty, value); }
		}

		/// <summary>
		/// Every channel starts visible. ChannelCountPropertyChanged overwrites all eight Visible
		/// flags through channelsVisibilityPropertiesList.
		/// </summary>
		public static readonly DependencyProperty ChannelOneVisibleProperty = DependencyProperty.Register(
			"ChannelOneVisible", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelOneVisible
		{
			get { return (bool) GetValue(ChannelOneVisibleProperty); }
			set { SetValue(ChannelOneVisibleProperty, value); }
		}

		public static readonly DependencyProperty ChannelTwoVisibleProperty = DependencyProperty.Register(
			"ChannelTwoVisible", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelTwoVisible
		{
			get { return (bool) GetValue(ChannelTwoVisibleProperty); }
			set { SetValue(ChannelTwoVisibleProperty, value); }
		}

		public static readonly DependencyProperty ChannelThreeVisibleProperty = DependencyProperty.Register(
			"ChannelThreeVisible", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelThreeVisible
		{
			get { return (bool) GetValue(ChannelThreeVisibleProperty); }
			set { SetValue(ChannelThreeVisibleProperty, value); }
		}

		public static readonly DependencyProperty ChannelFourVisibleProperty = DependencyProperty.Register(
			"ChannelFourVisible", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelFourVisible
		{
			get { return (bool) GetValue(ChannelFourVisibleProperty); }
			set { SetValue(ChannelFourVisibleProperty, value); }
		}

		public static readonly DependencyProperty ChannelFiveEnabledProperty = DependencyProperty.Register(
			"ChannelFiveEnabled", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelFiveEnabled
		{
			get { return (bool) GetValue(ChannelFiveEnabledProperty); }
			set { SetValue(ChannelFiveEnabledProperty, value); }
		}

		public static readonly DependencyProperty ChannelSixEnabledProperty = DependencyProperty.Register(
			"ChannelSixEnabled", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelSixEnabled
		{
			get { return (bool) GetValue(ChannelSixEnabledProperty); }
			set { SetValue(ChannelSixEnabledProperty, value); }
		}

		public static readonly DependencyProperty ChannelSevenEnabledProperty = DependencyProperty.Register(
			"ChannelSevenEnabled", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelSevenEnabled
		{
			get { return (bool)GetValue(ChannelSevenEnabledProperty); }
			set { SetValue(ChannelSevenEnabledProperty, value); }
		}

		public static readonly DependencyProperty ChannelEightEnabledProperty = DependencyProperty.Register(
			"ChannelEightEnabled", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelEightEnabled
		{
			get { return (bool)GetValue(ChannelEightEnabledProperty); }
			set { SetValue(ChannelEightEnabledProperty, value); }
		}

		public static readonly DependencyProperty ChannelFiveVisibleProperty = DependencyProperty.Register(
			"ChannelFiveVisible", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelFiveVisible
		{
			get { return (bool) GetValue(ChannelFiveVisibleProperty); }
			set { SetValue(ChannelFiveVisibleProperty, value); }
		}

		public static readonly DependencyProperty ChannelSixVisibleProperty = DependencyProperty.Register(
			"ChannelSixVisible", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelSixVisible
		{
			get { return (bool) GetValue(ChannelSixVisibleProperty); }
			set { SetValue(ChannelSixVisibleProperty, value); }
		}

		public static readonly DependencyProperty ChannelSevenVisibleProperty = DependencyProperty.Register(
			"ChannelSevenVisible", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelSevenVisible
		{
			get { return (bool)GetValue(ChannelSevenVisibleProperty); }
			set { SetValue(ChannelSevenVisibleProperty, value); }
		}

		public static readonly DependencyProperty ChannelEightVisibleProperty = DependencyProperty.Register(
			"ChannelEightVisible", typeof(bool), typeof(UCChannelSelectionPopup),
			new PropertyMetadata { DefaultValue = true });

		public bool ChannelEightVisible
		{
			get { return (bool)GetValue(ChannelEightVisibleProperty); }
			set { SetValue(ChannelEightVisibleProperty, value); }
		}

		/// <summary>
		/// No default is given, so the value starts at 0 and no visibility update runs until the
		/// setter is used.
		/// </summary>
		public static readonly DependencyProperty ChannelCountProperty = DependencyProperty.Register(
			"ChannelCount", typeof(int), typeof(UCChannelSelectionPopup));

		public int ChannelCount
		{
			get { return (int) GetValue(ChannelCountProperty); }
			// Visibility is refreshed only when this CLR setter runs. A binding or a direct
			// SetValue on ChannelCountProperty changes the value without calling
			// ChannelCountPropertyChanged.
			set { SetValue(ChannelCountProperty, value); ChannelCountPropertyChanged(value); }
		}

		/// <summary>
		/// Bitmask of the selected channels, one bit per channel at that channel's ActualIndex. The
		/// default 1 matches the default identifier when channel one has ActualIndex 0.
		/// </summary>
		public static readonly DependencyProperty EnabledChannelsProperty = DependencyProperty.Register(
			"EnabledChannels", typeof(int), typeof(UCChannelSelectionPopup), new PropertyMetadata { DefaultValue = 1});

		public int EnabledChannels
		{
			get { return (int)GetValue(EnabledChannelsProperty); }
			set { SetValue(EnabledChannelsProperty, value); }
		}

		/// <summary>
		/// Holds the eight Visible properties in channel order, so list index i drives channel i+1.
		/// </summary>
		private ObservableCollection<DependencyProperty> channelsVisibilityPropertiesList;

		/// <summary>
		/// True while UpdateButtonsState sets the switches from ChannelIdentifier.
		/// </summary>
		private bool updatingButtons;

		/// <summary>
		/// Marks channel i+1 visible when i is below the device's ChannelsInfo count. For example,
		/// a count of 4 shows channels one to four and hides five to eight. The channelCount
		/// argument does not enter the result, because the count is read from App.Context on every
		/// call.
		/// </summary>
		private void ChannelCountPropertyChanged(int channelCount)
		{

			for (int i = 0; i < channelsVisibilityPropertiesList.Count; i++)
			{
				SetValue(channelsVisibilityPropertiesList[i], i < App.Context.DSODevice.DisplayConfig.ChannelsInfo.Count);
			}
		}
		public UCChannelSelectionPopup()
		{
			InitializeComponent();

			// Makes XAML bindings without an explicit source resolve against this control's own
			// Enabled, Visible and identifier properties.
			DataContext = this;
			channelsVisibilityPropertiesList = new ObservableCollection<DependencyProperty>();
			// The order of these adds is the channel order that ChannelCountPropertyChanged
			// depends on.
			channelsVisibilityPropertiesList.Add(ChannelOneVisibleProperty);
			channelsVisibilityPropertiesList.Add(ChannelTwoVisibleProperty);
			channelsVisibilityPropertiesList.Add(ChannelThreeVisibleProperty);
			channelsVisibilityPropertiesList.Add(ChannelFourVisibleProperty);
			channelsVisibilityPropertiesList.Add(ChannelFiveVisibleProperty);
			channelsVisibilityPropertiesList.Add(ChannelSixVisibleProperty);
			channelsVisibilityPropertiesList.Add(ChannelSevenVisibleProperty);
			channelsVisibilityPropertiesList.Add(ChannelEightVisibleProperty);
			// Must come after InitializeComponent, because it dereferences the named switch fields
			// that InitializeComponent creates.
			UpdateButtonsState();
		}

		private void tbtnChannelSelection_Changed(object sender, RoutedEventArgs e)
		{
			// Programmatic changes made before load, or by UpdateButtonsState, leave
			// ChannelIdentifier and the Apply/Cancel state untouched.
			if (IsLoaded && !updatingButtons)
			{
				// Builds the identifier from the eight switches in order and pads it with eight
				// zeros to 16 characters; a missing switch counts as off. For example, with only
				// switches one and three checked the result is "1010000000000000".
				ChannelIdentifier =
				(tbtnChannelOne == null ? "0" : tbtnChannelOne.IsChecked == true ? "1" : "0") +
				(tbtnChannelTwo == null ? "0" : tbtnChannelTwo.IsChecked == true ? "1" : "0") +
				(tbtnChannelThree == null ? "0" : tbtnChannelThree.IsChecked == true ? "1" : "0") +
				(tbtnChannelFour == null ? "0" : tbtnChannelFour.IsChecked == true ? "1" : "0") +
				(tbtnChannelFive == null ? "0" : tbtnChannelFive.IsChecked == true ? "1" : "0") +
				(tbtnChannelSix == null ? "0" : tbtnChannelSix.IsChecked == true ? "1" : "0") +
				(tbtnChannelSeven == null ? "0" : tbtnChannelSeven.IsChecked == true ? "1" : "0") +
				(tbtnChannelEight == null ? "0" : tbtnChannelEight.IsChecked == true ? "1" : "0") + "00000000";

				// Recomputes the mask from scratch. Only the first ChannelsInfo.Count positions
				// are read, and each '1' sets the bit at that channel's ActualIndex. For example,
				// an identifier starting "0110" with ActualIndex values 0, 1, 2 and 3 sets bits 1
				// and 2, so EnabledChannels is 6.
				EnabledChannels = 0;
				for (int i = 0; i < App.Context.DSODevice.DisplayConfig.ChannelsInfo.Count; i++)
				{
					EnabledChannels |= (ChannelIdentifier[i] == '1' ? 0b1 : 0b0) << (App.Context.DSODevice.DisplayConfig.ChannelsInfo[i].ActualIndex);
				}
				// An empty mask means no channel within the device's count is selected. The sender
				// is checked again so the user cannot clear the last channel, and Apply/Cancel is
				// left as it was.
				if (EnabledChannels == 0)
				{
					(sender as MLToggleSwitch).IsChecked = true;
				}
				else
				{
					// Shows the app-wide Apply/Cancel controls for every change that leaves at
					// least one channel selected.
					App.Context.Controls.ApplyCancelVisible = Visibility.Visible;
				}
			}

		}

		/// <summary>
		/// ChannelIdentifier must hold at least eight characters, or indexing throws. The switch
		/// handler does not run for these assignments, so ChannelIdentifier is read as it was set.
		/// </summary>
		public void UpdateButtonsState()
		{
			updatingButtons = true;
			tbtnChannelOne.IsChecked = (ChannelIdentifier[0].ToString() == "1");
			tbtnChannelTwo.IsChecked = (ChannelIdentifier[1].ToString() == "1");
			tbtnChannelThree.IsChecked = (ChannelIdentifier[2].ToString() == "1");
			tbtnChannelFour.IsChecked = (ChannelIdentifier[3].ToString() == "1");
			tbtnChannelFive.IsChecked = (ChannelIdentifier[4].ToString() == "1");
			tbtnChannelSix.IsChecked = (ChannelIdentifier[5].ToString() == "1");
			tbtnChannelSeven.IsChecked = (ChannelIdentifier[6].ToString() == "1");
			tbtnChannelEight.IsChecked = (ChannelIdentifier[7].ToString() == "1");
			// Cleared only after all eight switches are set, so user clicks from here on update
			// ChannelIdentifier again.
			updatingButtons = false;
		}
		/// <summary>
		/// Rebuilds the identifier with one character per array entry and pads it with zeros up to
		/// 16; a longer array is kept whole. For example, {true, false, true} gives
		/// "1010000000000000". Each += writes the dependency property, so bindings see the empty
		/// and partial strings along the way. The switches are not updated until UpdateButtonsState
		/// is called, and a null array throws on Length.
		/// </summary>
		public void UpdateChannelIdentifier(bool[] enabledChannels)
		{
			ChannelIdentifier = "";
			for (int i = 0; i < enabledChannels.Length; i++)
			{
				ChannelIdentifier += enabledChannels[i] ? "1" : "0";
			}
			if (enabledChannels.Length < 16)
			{
				for (int i = enabledChannels.Length; i < 16; i++)
				{
					ChannelIdentifier += "0";
				}
			}
		}
	}
}
