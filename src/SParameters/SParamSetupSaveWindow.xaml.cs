/*
 * Asks whether to save the current S-parameter setup: Save serializes the parent window's setup to
 * a chosen file, and No just closes.
 */
using System.Windows;

namespace DSOGen3.SParameters
{
    /// <summary>
    /// Interaction logic for SparamSetupSaveWindow.xaml
    /// </summary>
    public partial class SparamSetupSaveWindow : ML.MLChromelessWindow
    {
        public SparamSetupSaveWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Field initializers run before the constructor, so the manager's SParamParentWindow must
        /// already be set when this popup is created.
        /// </summary>
        SParamSetupWindow parentWindow = MainController.GetManager().SParamParentWindow;
        private void Btn_SaveSetup_Click(object sender, RoutedEventArgs e)
        {
            // serializes the configuration of the sparam setup and its components
            var save = new Microsoft.Win32.SaveFileDialog();
            save.Title = "Save Sparam Setup";
            save.Filter = "Sparam File(*.SparamSetup)|*.SparamSetup";
            save.RestoreDirectory = true;
            save.ShowDialog();
            // A cancelled dialog leaves FileName empty, so nothing is written, and the popup
            // closes either way.
            if (save.FileName != "")
            {
                parentWindow.SParamSetup.Serialize(save.FileName);
            }
            this.Close();
        }

        private void Btn_No_Click(object sender, RoutedEventArgs e)
        {
            //closing the popup window
            this.Close();
        }
    }
}
