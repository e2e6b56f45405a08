using ML;
using System.Windows;
using System.Windows.Controls;


using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for TemperatureMonitor.xaml
    /// </summary>
    public partial class TemperatureMonitor : UserControl
    {
        /// <summary>
        /// Lists the temperature entries of App.Context.Controls.Temps by name and value. This view
        /// holds no state and takes no input of its own.
        /// </summary>
        public TemperatureMonitor()
        {
            InitializeComponent();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
