/*
 * Backs one measurement toggle: it holds display strings and images as dependency properties and
 * turns switch changes into add or remove events for its owner. Selecting the measurement whose
 * content is "Mask" first opens a modal MaskMeasurementConfig, and cancelling that dialog raises a
 * remove event instead of an add. ForwardEvents lets the owner suppress exactly one change
 * notification. Copy creates a fresh control carrying the same settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using ML;
using System.ComponentModel;
using Fenlato.DSO.DotNet.SystemFramework;
using DSOGen3.Measurements;
using DSOGen3.Measurements.Measurement_Config_Window;
using DSOGen3.Sections;

namespace DSOGen3
{
	/// <summary>
	/// Interaction logic for UCMeasurement.xaml
	/// </summary>
	public partial class UCMeasurement : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Used here only as the type of CodingAvailability. It is separate from the Modes type
		/// behind SelectedMode.
		/// </summary>
		public enum Mode { AutoDetect, NRZ, Pam4, QAM4, QAM16, Both }

		#region Private Members
		private static readonly DependencyProperty ToggleEnabledImageProperty = DependencyProperty.Register("ToggleEnabledImage", typeof(string), typeof(UCMeasurement));
		private static readonly DependencyProperty ToggleDisabledImageProperty = DependencyProperty.Register("ToggleDisabledImage", typeof(string), typeof(UCMeasurement));
		private static readonly DependencyProperty ToggleHoverImageProperty = DependencyProperty.Register("ToggleHoverImage", typeof(string), typeof(UCMeasurement));
		private static readonly DependencyProperty MeasurementContentProperty = DependencyProperty.Register("MeasurementContent", typeof(string), typeof(UCMeasurement));
		private static readonly DependencyProperty CodingAvailabilityProperty = DependencyProperty.Register("CodingAvailability", typeof(Mode), typeof(UCMeasurement));
		private Modes _selectedMode;
		private ObservableCollection<MeasurementDetailModel> measurementDetail_ = new ObservableCollection<MeasurementDetailModel>();
		private MeasurementItemUI? measurementEnum_ = null;
		private MLPopup popupInfo = new MLPopup();
		public System.Action PriorityAction;
		public bool TakePriorityAction = false;
		public MaskMeasurementConfig mC;   //external mc of measurements
		public bool IsMaskMeasurementCancelButtonClicked = false;//to differentiate when the clicked btn in off MC window

		#endregion

		#region Public Members

		public event Action<Object> OnMouseClicked;

		public Modes SelectedMode
		{
			get { return _selectedMode; }
			set { _selectedMode = value; }
		}
		public ObservableCollection<MeasurementDetailModel> MeasurementDetail
		{
			get { return measurementDetail_; }
			set { measurementDetail_ = value; }
		}
		public MeasurementItemUI? MeasurementEnum
		{
			get { return measurementEnum_; }
			set { measurementEnum_ = value; }
		}

		public string ToggleEnabledImage
		{
			get { return (string)GetValue(ToggleEnabledImageProperty); }
			set { SetValue(ToggleEnabledImageProperty, value); }
		}
		public string ToggleDisabledImage
		{
			get { return (string)GetValue(ToggleDisabledImageProperty); }
			set { SetValue(ToggleDisabledImageProperty, value); }
		}
		public string ToggleHoverImage
		{
			get { return (string)GetValue(ToggleHoverImageProperty); }
			set { SetValue(ToggleHoverImageProperty, value); }
		}

		public string MeasurementContent
		{
			get { return (string)GetValue(MeasurementContentProperty); }
			set { SetValue(MeasurementContentProperty, value); }
		}

		public Mode CodingAvailability
		{
			get { return (Mode)GetValue(CodingAvailabilityProperty); }
			set { SetValue(CodingAvailabilityProperty, value); }
		}
		#endregion

		#region Constructor

		public UCMeasurement()
		{
			InitializeComponent();

			DataContext = this;
			popupInfo.Name = "popupInfo";
			popupInfo.PopupAlignment = PopupAlignment.Right;
			popupInfo.IsPinnable = false;
			popupInfo.IsMovable = true;
			popupInfo.ConsiderOffset = false;
		}

		/// <summary>
		/// Returns a new control that shares the same mC instance and copies the display properties
		/// and both mode values. The copy starts with an empty MeasurementDetail, no event
		/// subscribers, ForwardEvents true and no PriorityAction.
		/// </summary>
		public UCMeasurement Copy()
		{
			return new UCMeasurement()
			{
				mC = this.mC,
				MeasurementContent = this.MeasurementContent,
				MeasurementDetail = new ObservableCollection<MeasurementDetailModel>(),
				MeasurementEnum = this.MeasurementEnum,
				SelectedMode = this.SelectedMode,
				CodingAvailability = this.CodingAvailability,
				ToggleDisabledImage = this.ToggleDisabledImage,
				ToggleEnabledImage = this.ToggleEnabledImage,
				ToggleHoverImage = this.ToggleHoverImage,
			};
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propName));
		}

		#endregion

		private void tbtn_MouseDown(object sender, MouseButtonEventArgs e)
		{

		}

		#region Forward Events Implementation

		/// <summary>
		/// Starts true. When set to false, OnToggleButtonChanged swallows the next switch change
		/// and sets the flag back to true, so an owner can flip the switch in code without raising
		/// add or remove.
		/// </summary>
		private bool forwardEvents_ = true;
		public bool ForwardEvents
		{
			get { return forwardEvents_; }
			set { forwardEvents_ = value; }
		}

		public event Action<object, bool> OnAddMeasurementClick;
		public event Action<object, bool> OnRemoveMeasurementClick;

		/// <summary>
		/// Handles a switch change, where selected is the new state. Add events carry true and
		/// remove events carry false as their second argument.
		/// </summary>
		private void OnToggleButtonChanged(object sender, bool selected)
		{

			if (ForwardEvents)
			{
				if (selected)
				{
					// A new MaskMeasurementConfig replaces any earlier mC and is shown modally
					// before the add event can fire.
					if (MeasurementContent == "Mask")
					{
						IsMaskMeasurementCancelButtonClicked = false;
						mC = new MaskMeasurementConfig();
						bool maskMeasurementResult = mC.ShowDialog() == true;
						// ShowDialog returns a nullable bool, so both false and null count as a
						// cancel. The flag is set before the remove event so handlers can tell
						// this cancel from a normal deselect, and no add event follows.
						if (maskMeasurementResult == false)
						{
							IsMaskMeasurementCancelButtonClicked = true;
							OnRemoveMeasurementClick?.Invoke(this, false);
							return;
						}
					}
					OnAddMeasurementClick?.Invoke(this, true);
				}
				else
				{
					OnRemoveMeasurementClick?.Invoke(this, false);
				}
			}
			else
			{
				ForwardEvents = true;
			}
		}
		#endregion

		/// <summary>
		/// Tunneling preview event, so it runs before the switch's own bubbling handlers. It passes
		/// this control rather than the sender.
		/// </summary>
		private void tbtn_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (OnMouseClicked != null)
			{
				OnMouseClicked(this);
			}
		}


	}
}
