/*
 * Edits a Graph's histogram settings inside a popup: whether the histogram is shown and whether it
 * is an X or a Y histogram. The constructor copies the graph's current values into the check box
 * and radio buttons. Nothing is written back until Done, which stores both values on the graph,
 * raises OnDoneClicked and closes the popup taken from DataContext. Cancel closes the popup
 * without touching the graph.
 */
using ML;
using System;
using System.Windows;
using System.Windows.Controls;



using DSOGen3.Sections;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for UCHistogramSettings.xaml
    /// </summary>
    public partial class UCHistogramSettings : UserControl
    {
        #region Variables

        private Graph Graph;

        #endregion //Variables

        #region Constructors

        public UCHistogramSettings(Graph graph)
        {
            InitializeComponent();
            this.Graph = graph;
            // The OneTime binding reads HistogramEnabled once, so check-box changes reach the
            // graph only through btnDone_OnClick.
            chkbxShowHistogram.SetBinding(MLCheckBox.IsCheckedProperty, new System.Windows.Data.Binding(nameof(Graph.HistogramEnabled))
            {
                Source = graph,
                Mode = System.Windows.Data.BindingMode.OneTime,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });

            // The X/Y choice is enabled only while the check box is checked.
            grdXYHistograms.SetBinding(UIElement.IsEnabledProperty, new System.Windows.Data.Binding(nameof(chkbxShowHistogram.IsChecked))
            {
                Source = chkbxShowHistogram,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });

            if (graph.IsXHistogram)
            {
                rdbtnXHistogram.RadioButtonIsChecked = true;
            }
            else
            {
                rdbtnYHistogram.RadioButtonIsChecked = true;
            }
        }

        #endregion //Constructors

        #region MLComponent Event Handler

        private void btnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MLPopup).Close();
        }

        private void btnDone_OnClick(object sender, RoutedEventArgs e)
        {
            this.Graph.HistogramEnabled = chkbxShowHistogram.IsChecked;
            this.Graph.IsXHistogram = rdbtnXHistogram.RadioButtonIsChecked;
            OnDoneClicked?.Invoke(Graph);
            (this.DataContext as MLPopup).Close();
        }

        #endregion //MLComponent Event Handler

        #region Events and Delegate

        public delegate void OnDoneClickedEventHandler(Graph graph);
        public event OnDoneClickedEventHandler OnDoneClicked;

        #endregion //Events and Delegate
    }
}
