/*
 * Dialog content that writes the gray-coded checkbox state into the device configuration on Apply
 * and closes its hosting window on Apply or Cancel.
 */
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for AdditionalSettings.xaml
    /// </summary>
    public partial class AdditionalSettings : UserControl
    {
        public AdditionalSettings()
        {
            InitializeComponent();
        }

        private void btnApply_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate checkbox passes null on.
            App.Context.DSODevice.ConfigurationData.GrayCoded = chkbxGrayCoded.IsChecked;
            (this.Parent as ML.MLChromelessWindow).Close();
        }

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            (this.Parent as ML.MLChromelessWindow).Close();
        }
    }
}
