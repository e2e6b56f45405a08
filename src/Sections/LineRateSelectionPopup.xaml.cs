/*
 * Lets the user pick a line rate in a combo box and publishes it through OnLineRateChange. Picking
 * from the drop-down parses the item and stores it in SelectedLineRate once the validator accepts
 * it. Apply or Enter then validates the stored rate again, adds it to AvailableRates if it is new,
 * and raises the event; Apply also closes every open popup. The validator accepts any rate until
 * setRateValidator replaces it, and a rejected or unparsable rate only shows a message box.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ML;
using System;
using System.Windows.Input;
using System.Collections.Generic;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for LineRateSelectionPopup.xaml
    /// </summary>
    public partial class LineRateSelectionPopup : UserControl, INotifyPropertyChanged, IMLVisual
    {
        private const string MESSAGEBINDING = "Message";
        private const string RATEBINDING = "SelectedLineRate";

        /// <summary>
        /// Filled into the combo box on Loaded; ApplyLinerate appends each newly applied rate, so
        /// the list grows across uses of this instance.
        /// </summary>
        public List<double> AvailableRates = new List<double>
        {
            53.125, 26.5625, 25.78125, 25.0, 14.025, 14.0, 13.64, 10.709, 10.625, 10.3125, 10.0
        };
        private double selectedLineRate_ = 28.05;

        public double SelectedLineRate
        {
            get { return selectedLineRate_; }
            set
            {
                selectedLineRate_ = value;
                this.OnPropertyChanged(RATEBINDING);
            }
        }

        private string message_ = "";

        public string Message
        {
            get { return message_; }
            set
            {
                message_ = value;
                this.OnPropertyChanged(MESSAGEBINDING);
            }
        }

        public delegate void LineRateChangeEventHandler(double linerate);
        public event LineRateChangeEventHandler OnLineRateChange;
        public delegate bool RateValidator(double linerate);

        protected RateValidator ValidateRate = delegate (double l)
        {
            return true;
        };

        public LineRateSelectionPopup()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Only a selection from the list is parsed here. For example, item 25.78125 goes through
        /// ToString and double.Parse back to 25.78125 before validation, with parsing following the
        /// current culture.
        /// </summary>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                if (cb_LineRate.SelectedItem != null)
                {
                    var linerate = double.Parse(cb_LineRate.SelectedItem.ToString());
                    if (!ValidateRate(linerate))
                        throw new InvalidRateException();
                    SelectedLineRate = linerate;
                }
            }
            catch (InvalidRateException)
            {
                MLMsgBox.Show("DSO", "Please enter a supported rate!",
                    MessageBoxButton.OK);
            }
            catch
            {
                MLMsgBox.Show("DSO", "Please enter a supported rate!",
                    MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Closes every popup through MLPopupManager even when the rate was rejected, since
        /// ApplyLinerate reports failure only with a message box.
        /// </summary>
        private void btn_applyLinerate_Click(object sender, RoutedEventArgs e)
        {
            this.ApplyLinerate();
            MLPopupManager.getManager().CloseAll(false);
        }

        /// <summary>
        /// Enter applies the stored rate without closing the popup, unlike the Apply button.
        /// </summary>
        private void ComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ApplyLinerate();
        }

        public void setRateValidator(RateValidator validator)
        {
            this.ValidateRate = validator;
        }

        protected class InvalidRateException : Exception
        { }

        /// <summary>
        /// Validation runs before the list is touched, so a rejected rate is neither added to
        /// AvailableRates nor published.
        /// </summary>
        private void ApplyLinerate()
        {
            try
            {
                if (!ValidateRate(this.selectedLineRate_))
                    throw new InvalidRateException();
                if (!this.AvailableRates.Contains(this.selectedLineRate_))
                    this.AvailableRates.Add(this.selectedLineRate_);
                OnLineRateChange?.Invoke(this.selectedLineRate_);
            }
            catch (InvalidRateException)
            {
                MessageBox.Show("Please enter a supported rate!");
            }
            catch
            {
                MessageBox.Show("Please enter a valid rate!");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // AvailableRates is a plain List, which raises no change notifications, so rates added
            // later appear in the drop-down only after ItemsSource is assigned again here.
            this.cb_LineRate.ItemsSource = this.AvailableRates;
            this.cb_LineRate.SelectedItem = this.SelectedLineRate;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        /// <summary>
        /// Applies the theme to the whole control; the two-argument overload below does nothing.
        /// </summary>
        public void ChangeVisual(ML.MLThemes.Themes visualStyle)
        {
            MLThemes.MLThemeManager.SetTheme(this, visualStyle);
        }

        public void ChangeVisual(DependencyObject obj, string resourcePath)
        {
        }
    }
}
