/*
 * Offers the NRZ and PAM4 eye modes as two clickable icons and reports a click through
 * OnChannelModeChange with the matching SignalCodingEnum value. Two flags, both true by default,
 * control which icons show. ShowPAM4Option is a dependency property, so a parent can bind it,
 * while ShowNRZOption is a plain property that raises PropertyChanged for bindings against this
 * control. SetAvailableEyeMode sets both at once, and the Loaded handler picks the icon images for
 * the current theme.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ML;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for EyeModeSelectionPopup.xaml
    /// </summary>
    public partial class EyeModeSelectionPopup : UserControl, INotifyPropertyChanged
    {
        private const string SHOWNRZOPTION = "ShowNRZOption";
        private const string SHOWPAM4OPTION = "ShowPAM4Option";

        public delegate void ChannelModeChange(SignalCodingEnum mode);
        public event ChannelModeChange OnChannelModeChange;

        /// <summary>
        /// Registered under the name ShowPAM4Option, the string that the CLR wrapper below and any
        /// XAML binding use.
        /// </summary>
        public static readonly DependencyProperty ShowPam4OptionDependencyProperty =
            DependencyProperty.Register(SHOWPAM4OPTION, typeof(bool), typeof(EyeModeSelectionPopup), new PropertyMetadata(true));

        public bool ShowNRZOption
        {
            get { return showNRZOption_; }
            set
            {
                showNRZOption_ = value;
                OnPropertyChanged(SHOWNRZOPTION);
            }
        }

        public bool ShowPAM4Option
        {
            get { return (bool)this.GetValue(ShowPam4OptionDependencyProperty); }
            set { this.SetValue(ShowPam4OptionDependencyProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        private bool showNRZOption_ = true;

        public EyeModeSelectionPopup()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// The preview mouse-up is left unhandled, so the click still reaches other handlers after
        /// the mode is reported.
        /// </summary>
        private void fwi_nrz_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SignalCodingEnum mode = SignalCodingEnum.NRZ;
            OnChannelModeChange?.Invoke(mode);
        }

        private void fwi_pam4_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SignalCodingEnum mode = SignalCodingEnum.PAM4;
            OnChannelModeChange?.Invoke(mode);
        }

        /// <summary>
        /// Index 0 drives the PAM4 option and index 1 the NRZ option, so the array needs at least
        /// two elements; for example, {true, false} shows only PAM4.
        /// </summary>
        public void SetAvailableEyeMode(bool[] availableEyeMode)
        {
            ShowPAM4Option = availableEyeMode[0];
            ShowNRZOption = availableEyeMode[1];
        }

        private void UCEyeMode_Loaded(object sender, RoutedEventArgs e)
        {
            // The theme is read once per load, so a later theme change does not swap the icons
            // until the control loads again.
            if (App.Context.UserSettings.Theme == MLThemes.Themes.Dark)
            {
                imgnrz.Source = new BitmapImage(new Uri("/Images/Dark/NRZIconW.PNG", System.UriKind.Relative));
                imgpam.Source = new BitmapImage(new Uri("/Images/Dark/PAM4IconW.PNG", System.UriKind.Relative));
            }
            else
            {
                imgnrz.Source = new BitmapImage(new Uri("/Images/Light/NRZIconW.PNG", System.UriKind.Relative));
                imgpam.Source = new BitmapImage(new Uri("/Images/Light/PAM4IconW.PNG", System.UriKind.Relative));
            }
        }
    }
}
