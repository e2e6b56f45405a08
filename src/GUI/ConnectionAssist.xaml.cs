using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.GUI
{
    /// <summary>
    /// Interaction logic for ConnectionAssist.xaml
    /// </summary>
    public partial class ConnectionAssist : Window
    {
        /// <summary>
        /// Loads the XAML-defined content; named elements are null until this runs.
        /// </summary>
        public ConnectionAssist()
        {
            InitializeComponent();
        }
    }
}
