/*
 * Dialog content for S21 smoothing. Apply copies both smoothing switches and both factor values,
 * the plain and the MHz variants, into the device configuration and sets the hosting window's
 * DialogResult to true. Cancel sets it to false without writing anything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ML;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for S21Settings.xaml
    /// </summary>
    public partial class S21Settings : UserControl, IComponentConnector
    {
        public S21Settings()
        {
            InitializeComponent();
        }

        private void btnApply_OnClick(object sender, RoutedEventArgs e)
        {
            App.Context.DSODevice.ConfigurationData.IsS21SmoothingEnabled = rdbtnSmoothedS21Enabled.RadioButtonIsChecked;
            App.Context.DSODevice.ConfigurationData.IsS21SmoothingEnabledMHz = rdbtnSmoothedS21EnabledMHz.RadioButtonIsChecked;
            // Written unconditionally; there is no parse step here, and ConcreteValue is taken as
            // is.
            App.Context.DSODevice.ConfigurationData.S21SmoothingValue = ntbS21SmoothingFactor.ConcreteValue;
            App.Context.DSODevice.ConfigurationData.S21SmoothingValueMHz = ntbS21SmoothingFactorMHz.ConcreteValue;

            ((this.Parent as MLChromelessWindow)).DialogResult = true;
        }

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            ((this.Parent as MLChromelessWindow)).DialogResult = false;
        }
    }
}
