/*
 * Dialog content for optical settings. The wavelength list comes from App.Context and starts on
 * the configuration's selected wavelength. Apply writes the AOP offset correction and ERCF only
 * when their text parses, and changes the wavelength only when a different one is picked. Cancel
 * closes the hosting MLChromelessWindow without writing anything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Fenlato.DSO.DotNet.SystemFramework;
using ML;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for OpticalSettings.xaml
    /// </summary>
    public partial class OpticalSettings : UserControl, IComponentConnector
    {
        public OpticalSettings()
        {
            InitializeComponent();
            cmbbxWavelength.ItemsSource = App.Context.AvailableWavelengths;
            cmbbxWavelength.SelectedItem = App.Context.DSODevice.ConfigurationData.SelectedWavelength;
        }

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            ((this.Parent as MLChromelessWindow)).Close();
        }

        private void btnApply_OnClick(object sender, RoutedEventArgs e)
        {
            double ercf, aopOffsetCorrection;

            if (double.TryParse(tbAOPOffsetCorrection.TextBoxContent, out aopOffsetCorrection))
            {
                App.Context.DSODevice.ConfigurationData.AOPOffsetCorrection = aopOffsetCorrection;
            }

            if (double.TryParse(tbERCF.TextBoxContent, out ercf))
            {
                App.Context.DSODevice.ConfigurationData.MeasConfiguration.ERCF = ercf;
            }

            if ((OToEWavelength)cmbbxWavelength.SelectedItem != App.Context.DSODevice.ConfigurationData.SelectedWavelength)
            {
                // UpdateWavelength runs before SelectedWavelength is overwritten, so during that
                // call the configuration still holds the previous wavelength.
                App.Context.UpdateWavelength((OToEWavelength)cmbbxWavelength.SelectedItem);
                App.Context.DSODevice.ConfigurationData.SelectedWavelength = (OToEWavelength)cmbbxWavelength.SelectedItem;
            }

            ((this.Parent as MLChromelessWindow)).Close();
        }
    }
}
