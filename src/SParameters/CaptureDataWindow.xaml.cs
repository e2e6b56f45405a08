/*
 * Shows a captured signal as an eye diagram and as a pattern plot, and lets the user accept it
 * into the S-parameter setup. The constructor builds both graphs, subscribes to capture partitions
 * from the processing engine, and resolves the filters template selected in the main tree together
 * with the index of its root template. A signal arrives either from a partition event or from the
 * Capture button, which asks the reference circuit for one. Either way the signal is stored in
 * capturedSignal, both graphs are redrawn on the UI thread, and Accept and Save are enabled.
 * Accepting passes this template's part of the signal to the parent window's SParamSetup and
 * advances its state machine; Save also serializes the reference circuit to a chosen file.
 */
using ML;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DSOGraphManager;
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.UI.Xaml.TreeView.Engine;
using System.Windows.Threading;
using Fenlato.DSP.DotNet;
using Fenlato.DSO.DotNet;
using System.Windows.Media.TextFormatting;
using DSOGen3.Sections;
using System.Windows.Forms;
using Color = System.Windows.Media.Color;

namespace DSOGen3.SParameters
{
    /// <summary>
    /// Interaction logic for CaptureDataWindow.xaml
    /// </summary>
    public partial class CaptureDataWindow : MLChromelessWindow
    {
        /// <summary>
        /// Holds the latest whole signal from either source; draw and accept both look up this
        /// window's template inside it by Id.
        /// </summary>
        private Signal capturedSignal;
        MainController MC = MainController.GetManager();
        Graph eyeGraph;
        Graph patternGraph;
        /// <summary>
        /// Read once from the main controller when the window is created; every accept step acts on
        /// this window's SParamSetup and state machine.
        /// </summary>
        SParamSetupWindow parentWindow = MainController.GetManager().SParamParentWindow;
        FiltersTemplate filtersTemplate;
        /// <summary>
        /// Position of the selected template's root among App.Context.FiltersTemplates, used as the
        /// channel for capture and accept; for example, a child of the third root template gives 2,
        /// and a template whose root is not in that list gives -1.
        /// </summary>
        int channelIndex;
        public CaptureDataWindow()
        {
            InitializeComponent();
            InitializeGraphs();
            App.Context.DSODevice.ProcessingEngine.OnCapturePartitionReceived += ProcessingEngine_OnCapturePartitionReceived;
            // The main tree's selected item must be a TreeViewNode whose Content is a
            // FiltersTemplate; if it is not, the as-casts give null and the constructor throws.
            filtersTemplate = (MC.FiltersTemplateTreeView.tvFiltersTemplates.SelectedItem as TreeViewNode).Content as FiltersTemplate;
            channelIndex = App.Context.FiltersTemplates.ToList().IndexOf(filtersTemplate.FindRootTemplate());
        }
        private void ProcessingEngine_OnCapturePartitionReceived(object sender, CapturePartitionEventArgs args)
        {
            try
            {
                // capturedSignal is replaced outside the dispatcher call, so a later partition changes the
                // signal that Accept will use.
                capturedSignal = args.Signal;

                // Dispatcher.Invoke is synchronous, so the engine's thread waits here until the UI
                // thread has drawn both graphs.
                Dispatcher.Invoke(() =>
                {
                    draw(eyeGraph, Modes.Eye);
                    draw(patternGraph, Modes.Pat);
                    // Accept and save stay disabled until a signal exists, because accept()
                    // dereferences capturedSignal.
                    btn_Accept.IsEnabled=true;
                    btn_save.IsEnabled = true;
                }, DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the dispatched drawing come back through Invoke and are
                // shown here as well.
                MLMsgBox.Show(ex.Message);
               
            }
        }



        private void btn_Done_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // accept runs before Close, so if it throws the window stays open and the message
                // is shown.
                accept();
                Close();
            }
            catch (Exception ex)
            {
                MLMsgBox.Show(ex.Message);
            }
        }

        private void btn_Capture_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                App.Context.Controls.NumberOfWaveforms = 0;
                // The capture is requested for the channel of this window's root template.
                capturedSignal = parentWindow.SParamSetup.referenceCircuit.getCapture(channelIndex);

                // When getCapture returns null nothing is drawn and the button states stay as they
                // were.
                if (capturedSignal != null)
                {
                    Dispatcher.Invoke(() =>
                    {
                        draw(eyeGraph, Modes.Eye);
                        draw(patternGraph, Modes.Pat);
                        btn_Accept.IsEnabled = true;
                        btn_save.IsEnabled = true;
                    }, DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                MLMsgBox.Show(ex.Message);
            }
        }

        private void btn_AcceptSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.Filter = "Reference Circuit(*.RefCirc)|*.RefCirc";
                saveFileDialog1.RestoreDirectory = true;
                saveFileDialog1.ShowDialog();
                // ShowDialog's result is not read; a cancelled dialog leaves FileName empty, so
                // this check also serves as the cancel test.
                if (saveFileDialog1.FileName != "")
                {
                    // Serialization runs only after accept succeeds, and Close only after both, so
                    // any failure keeps the window open.
                    accept();
                    parentWindow.SParamSetup.referenceCircuit.Serialize(saveFileDialog1.FileName, true);
                    Close();

                }
            }
            catch (Exception ex)
            {
                MLMsgBox.Show(ex.Message);
            }
        }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Each series is keyed by graph name + graph type + mode, e.g. a graph named g1 drawing
        /// BlackAndWhite in Pat mode uses "g1BlackAndWhitePat". The method shows that one series,
        /// hides the S21 polygon series and every other type/mode pair, then draws x and y with the
        /// optional heat map.
        /// </summary>
        private void RenderSciChart(Graph g, double[] x, double[] y, Modes mode, InitialGraphType graphType, double[,] densityGrid = null)
        {
            // Empty input returns before any series visibility is changed.
            if (x.Length <= 0 || y.Length <= 0)
                return;
            try
            {

                g.GraphManager.SetSeriesVisibility(g.Name + graphType.ToString() + mode.ToString(), true);
                for (int i = 0; i < MainWindow.s21PolygonCount; i++) g.GraphManager.SetSeriesVisibility(g.Name + InitialGraphType.S21.ToString() + App.Context.UserSettings.Mode.ToString() + i.ToString(), false); //to remove the label of the s-parameters graphs when switching between Graph and section
                // Every combination except the one being drawn is hidden, so switching between eye
                // and pattern, or between color-graded and black-and-white, leaves only one series
                // on screen.
                foreach (var graphSignalType in Enum.GetValues(typeof(InitialGraphType)).Cast<InitialGraphType>().ToList())
                {
                    foreach (var modeType in Enum.GetValues(typeof(Modes)).Cast<Modes>().ToList())
                    {
                        if ((modeType != mode) || (graphSignalType != graphType))
                        {
                            g.GraphManager.SetSeriesVisibility(g.Name + graphSignalType.ToString() + modeType.ToString(), false);
                        }
                    }
                }
                g.GraphManager.Draw(g.Name + graphType.ToString() + mode.ToString(), x, y, graphType, updateTicks: true, color: g.GraphColor, heatMap: densityGrid);

            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Draws the part of capturedSignal that belongs to this window's template, found by Id. In eye mode the
        /// smoothed arrays are used when present.
        /// </summary>
        private void draw(Graph g, Modes mode)
        {
            if (capturedSignal != null)
            {
                g.DeviceSignal = capturedSignal.FindById(filtersTemplate.Id);
                Point PointTop = new Point(g.DeviceSignal.xEyeDoubled.Min(), g.DeviceSignal.yValues.Max());
                Point PointBottom = new Point(g.DeviceSignal.xEyeDoubled.Max(), g.DeviceSignal.yValues.Min());
                // Eye mode follows the color-graded user setting at each draw; pattern mode always
                // draws black-and-white with the pattern heat map.
                if (mode == Modes.Eye)
                {
                    if (g.DeviceSignal.xEyeDoubledSmoothed != null)

                        RenderSciChart(g, g.DeviceSignal.xEyeDoubledSmoothed, g.DeviceSignal.yValuesDoubledSmoothed, mode, App.Context.UserSettings.IsColorGraded ? InitialGraphType.ColorGraded : InitialGraphType.BlackAndWhite, g.DeviceSignal.heatMap);

                    else
                        RenderSciChart(g, g.DeviceSignal.xEyeDoubled, g.DeviceSignal.yValuesDoubled, mode, App.Context.UserSettings.IsColorGraded ? InitialGraphType.ColorGraded : InitialGraphType.BlackAndWhite, g.DeviceSignal.heatMap);
                    // The visible range comes from the unsmoothed doubled arrays even when
                    // smoothed ones were drawn, so smoothing does not change the axes.
                    g.GraphManager.ResetVisibleRange(g.DeviceSignal.xEyeDoubled.Min(), g.DeviceSignal.xEyeDoubled.Max(), g.DeviceSignal.yValuesDoubled.Min(), g.DeviceSignal.yValuesDoubled.Max());

                }
                else
                {
                    RenderSciChart(g, g.DeviceSignal.xPattern, g.DeviceSignal.yValues, mode, InitialGraphType.BlackAndWhite, g.DeviceSignal.heatMapPattern);
                    g.GraphManager.ResetVisibleRange(g.DeviceSignal.xPattern.Min(), g.DeviceSignal.xPattern.Max(), g.DeviceSignal.yValues.Min(), g.DeviceSignal.yValues.Max());

                }
            }
        }
        /// <summary>
        /// Needs a non-null capturedSignal. Order matters: the capture is handed over first, the
        /// combined filter is rebuilt from it, then userAction is set because the same value is
        /// passed to the state machine trigger, and the state view is refreshed last.
        /// </summary>
        private void accept()
        {
            parentWindow.SParamSetup.AcceptCapture(capturedSignal.FindById(filtersTemplate.Id), true, channelIndex);
            parentWindow.SParamSetup.PrepareComponentsCombinedFilter();
            parentWindow.userAction = StateMachineUserAction.DUTSignalAccepted;
            parentWindow.StateMachine.Triggered(parentWindow.userAction, parentWindow.SParamSetup);
            parentWindow.updateStateView(false);
        }
        /// <summary>
        /// Builds the two 700-wide graphs in rows 0 and 1 of mainGrid, forwards their clear, zoom,
        /// marker, size, range and hand-button events to the main window's handlers, and sets each
        /// up in yellow with the color-graded setting read at creation time.
        /// </summary>
        private void InitializeGraphs()
        {
            Thickness margin = new Thickness(5);
            eyeGraph = new Graph(false);
            eyeGraph.Width = 700;
            eyeGraph.Margin = margin;
            Grid.SetRow(eyeGraph, 0);
            //Assigning it's events
            eyeGraph.OnClearGraph += MC.MainWindowObj.Graph_OnClearGraph;
            eyeGraph.OnResetZoomGraph += MC.MainWindowObj.G_OnResetZoomGraph;
            eyeGraph.OnMarkerClick += MC.MainWindowObj.G_OnMarkerClick;
            eyeGraph.SizeChanged += MC.MainWindowObj.G_SizeChanged;
            eyeGraph.GraphVisibleRangeUpdated += MC.MainWindowObj.VisibleRangeUpdated;
            eyeGraph.OnHandButtonClick += MC.MainWindowObj.G_OnHandButtonClick;



            eyeGraph.GraphColor = Brushes.Yellow.Color;
            eyeGraph.GraphManager.SetupGraph(eyeGraph.Name, App.Context.UserSettings.IsColorGraded ? InitialGraphType.ColorGraded : InitialGraphType.BlackAndWhite, eyeGraph.GraphColor);


            patternGraph = new Graph(false);
            patternGraph.Width = 700;
            patternGraph.Margin = margin;
            Grid.SetRow(patternGraph, 1);
            //Assigning it's events
            patternGraph.OnClearGraph += MC.MainWindowObj.Graph_OnClearGraph;
            patternGraph.OnResetZoomGraph += MC.MainWindowObj.G_OnResetZoomGraph;
            patternGraph.OnMarkerClick += MC.MainWindowObj.G_OnMarkerClick;
            patternGraph.SizeChanged += MC.MainWindowObj.G_SizeChanged;
            patternGraph.GraphVisibleRangeUpdated += MC.MainWindowObj.VisibleRangeUpdated;
            patternGraph.OnHandButtonClick += MC.MainWindowObj.G_OnHandButtonClick;


            patternGraph.GraphColor = Brushes.Yellow.Color;
            patternGraph.GraphManager.SetupGraph(patternGraph.Name, App.Context.UserSettings.IsColorGraded ? InitialGraphType.ColorGraded : InitialGraphType.BlackAndWhite, patternGraph.GraphColor);


            mainGrid.Children.Add(eyeGraph);
            mainGrid.Children.Add(patternGraph);

        }
    }
}
