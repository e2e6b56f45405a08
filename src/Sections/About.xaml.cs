/*
 * Backs the About panel: it shows release notes on load, closes its hosting window, opens
 * hyperlinks in the default handler and opens the log folder in Explorer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using ML;
using System.IO;
using System.Diagnostics;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : UserControl
    {
        public About()
        {
            InitializeComponent();
        }

        private void btnClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Errors while closing are ignored, and nothing happens if the parent is not an
            // MLChromelessWindow.
            try
            {
                (Parent as MLChromelessWindow)?.Close();
            }
            catch (System.Exception)
            {
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell open the URI with its associated program, such as the
            // default browser.
            Process.Start(new ProcessStartInfo((sender as Hyperlink).NavigateUri.ToString()) { UseShellExecute = true });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The file is copied beside the program, so it is read from there, whatever the
            // working directory.
            txtbxReleaseNotes.Text = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Release Notes.txt"));
        }

        private void btnLogs_OnClick(object sender, RoutedEventArgs e)
        {
            string dataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // The log folder is fixed under the local application data directory; plain
            // concatenation is why the leading backslash is needed.
            string localAppAbsolutePath = dataPath + @"\Fenlato_Inc\DsoGen3\";
            Process.Start("explorer.exe", localAppAbsolutePath);
        }
    }
}
