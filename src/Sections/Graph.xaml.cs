using DSOGen3.Measurements;
using DSOGraphManager;
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using Fenlato.UIUtilities.Chart;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for Graph.xaml
    /// </summary>
    public partial class Graph : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Cosolidated signal (IQ + bits + Other signal data - send this to remote applications and plugins.)
        /// </summary>
        public SignalData DeviceSignal { get; set; }

        /// <summary>
        /// Histogram data for histogram generation
        /// </summary>
        public Dictionary<double, int> HistogramData { get; set; }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            if (this.graph != null)
            {
                this.graph.Dispose();
            }
            // Clearing the field makes a second Dispose call a no-op. After disposal, members that
            // dereference graph (AxisXName, AxisYName, ReleaseMouseCapture, EnableMouseCapture)
            // throw NullReferenceException.
            this.graph = null;
        }

        /// <summary>
        /// Gets or sets the list of selected measurements.
        /// </summary>
        public List<UCMeasurement> LstSelectedMeasurements
        {
            get { return this.lstSelectedMeasurements; }
            set { this.lstSelectedMeasurements = value; }
        }

        /// <summary>
        /// Dictionary containing the Measurement data indexed by MeasurementItemUI instance
        /// </summary>
        public Dictionary<MeasurementItemUI, MeasurementData> MeasurementsData
        {
            get { return this._measurementsData; }
            set { this._measurementsData = value; }
        }

        private List<UCMeasurement> lstSelectedMeasurements = new List<UCMeasurement>();
        private Dictionary<MeasurementItemUI, MeasurementData> _measurementsData = new Dictionary<MeasurementItemUI, MeasurementData>();

        /// <summary>
        /// Used to send event to UI asynchronously regarding the completion of data plotting
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property changed event handler
        /// </summary>
        /// <param name="propertyName"></param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Dependency Property for index, index specifies the order in which graphs are placed in case if there are multiple graphs
        /// </summary>
        public static readonly DependencyProperty IndexProperty =
            DependencyProperty.Register("Index", typeof(int), typeof(Graph));

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        /// <summary>
        /// Dependency Property for ChannelIndex, specifies which channel the data is acquired from
        /// </summary>
        public static readonly DependencyProperty ChannelIndexProperty =
            DependencyProperty.Register("ChannelIndex", typeof(int), typeof(Graph));

        public int ChannelIndex
        {
            get
            {
                int index = 0;
                // Dispatcher.Invoke runs synchronously, so this getter can be called from a worker
                // thread and still returns the current value. The 0 initialiser is always
                // overwritten.
                Dispatcher.Invoke(() => { index = (int)GetValue(ChannelIndexProperty); });
                return index;
            }

            set
            {
                // The setter is not marshalled, so it must be called on the UI thread; SetValue
                // from another thread throws InvalidOperationException.
                SetValue(ChannelIndexProperty, value);
            }
        }

        /// <summary>
        /// Dependency Property for active, active specifies whether the graph is active when more than 1 graph is placed
        /// </summary>
        public static readonly DependencyProperty ActiveProperty =
           DependencyProperty.Register("Active", typeof(bool), typeof(Graph), new PropertyMetadata(false, OnDependencyChangeWrapper));

        public bool Active
        {
            get { return (bool)GetValue(ActiveProperty); }
            set { SetValue(ActiveProperty, value); }
        }

        /// <summary>
        /// Dependency Property for graph toolbar
        /// </summary>
        public static readonly DependencyProperty ShowGraphToolbarProperty =
           DependencyProperty.Register("ShowGraphToolbar", typeof(bool), typeof(Graph), new PropertyMetadata(true));

        public bool ShowGraphToolbar
        {
            get { return (bool)GetValue(ShowGraphToolbarProperty); }
            set { SetValue(ShowGraphToolbarProperty, value); }
        }

        /// <summary>
        /// Dependency Property for Graph Color, used for setting up graph line color using color picker
        /// </summary>
        public static readonly DependencyProperty GraphColorProperty =
            DependencyProperty.Register("GraphColor", typeof(Color), typeof(Graph), new PropertyMetadata(Colors.White));

        public Color GraphColor
        {
            get
            {
                Color col = Color.FromRgb(255, 255, 255);
                // Same pattern as ChannelIndex: the white initialiser is only a placeholder,
                // because the synchronous Invoke always replaces it before the return.
                Dispatcher.Invoke(() => { col = (Color)GetValue(GraphColorProperty); });
                return col;
            }

            set
            {
                // Unlike the getter, this must run on the UI thread.
                SetValue(GraphColorProperty, value);
            }
        }

        public delegate void GraphEventHandler(Graph graph, EventArgs e);
        /// <summary>
        /// This is a public delegate field, not an event. Assigning it with "=" replaces every
        /// earlier handler, and outside code can invoke it directly.
        /// </summary>
        public Action<object, string, double, double> GraphVisibleRangeUpdated;

        /// <summary>
        /// CancellationToken to cancel redraw of data in the case where capture/acquisition is still running
        /// </summary>
        public CancellationTokenSource CancellationToken { get; set; }

        /// <summary>
        /// Dependency handler
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnDependencyChangeWrapper(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Graph).OnDependencyChanged(e);
        }

        /// <summary>
        /// Dependecy changed handler
        /// </summary>
        /// <param name="e"></param>
        private void OnDependencyChanged(DependencyPropertyChangedEventArgs e)
        {
        }
        private string _ID = string.Empty;

        /// <summary>
        /// Gets or sets an string that is used to uniquely identify this object in a serialized graph
        /// </summary>
        public string ID
        {
            get { return this._ID; }
            set { this._ID = value; }
        }

        private string title_ = "";

        /// <summary>
        /// Title of the grprah
        /// </summary>
        public string Title
        {
            get { return title_; }
            set { title_ = value; }
        }

        /// <summary>
        /// Units start with a space because they are appended straight after the number, e.g. "25"
        /// + " ps".
        /// </summary>
        private string _XUnit = " ps";

        /// <summary>
        /// X axis unit, can be GHz or any other unit based on the data
        /// </summary>
        public string XUnit
        {
            get { return _XUnit; }
            set { _XUnit = value; }
        }

        private string _YUnit = "";

        /// <summary>
        /// Y axis unit, can be mV or dBm or any other based on the test
        /// </summary>
        public string YUnit
        {
            get { return _YUnit; }
            set { _YUnit = value; }
        }

        private double _XMousePosition;

        /// <summary>
        /// X axis value of mouse position
        /// </summary>
        public double XMousePosition
        {
            get { return _XMousePosition; }
            set
            {
                _XMousePosition = value;
                NotifyPropertyChanged("XMousePosition");
            }
        }

        private double _YMousePosition;

        /// <summary>
        /// Y axis value of mouse position
        /// </summary>
        public double YMousePosition
        {
            get { return _YMousePosition; }
            set
            {
                _YMousePosition = value;
                NotifyPropertyChanged("YMousePosition");
            }
        }

        private bool _histogramEnabled;

        /// <summary>
        /// Gets or sets value indicates whether histogram is enabled or not
        /// </summary>
        public bool HistogramEnabled
        {
            get { return _histogramEnabled; }
            set
            {
                _histogramEnabled = value;
                NotifyPropertyChanged("HistogramEnabled");
            }
        }

        /// <summary>
        /// Defaults to the X axis. The setter raises no PropertyChanged, so bindings to
        /// IsXHistogram do not refresh when it changes.
        /// </summary>
        private bool _isXHistogram = true;

        /// <summary>
        /// Gets or sets a value indicating whether the histogram is enabled for X axis or Y axis
        /// </summary>
        public bool IsXHistogram
        {
            get { return _isXHistogram; }
            set { _isXHistogram = value; }
        }

        public IDSOGraph GraphManager
        {
            get
            {
                // graphManager is always the SciGraph created in the constructor, so this cast does not yield
                // null.
                return graphManager as SciGraph;
            }
        }

        /// <summary>
        /// Name of the X axis of the underlying chart
        /// </summary>
        public string AxisXName
        {
            get
            {
                string val = "";
                // The read is marshalled to the UI thread so callers on other threads can query
                // the chart's axis name.
                Dispatcher.Invoke(() => val = graph.AxisXName);
                return val;
            }
        }

        /// <summary>
        /// Name of the Y axis of the underlying chart
        /// </summary>
        public string AxisYName
        {
            get
            {
                string val = "";
                Dispatcher.Invoke(() => val = graph.AxisYName);
                return val;
            }
        }

        /// <summary>
        /// Stops the chart from receiving mouse input
        /// </summary>
        public new void ReleaseMouseCapture()
        {
            // "new" hides UIElement.ReleaseMouseCapture. A call made through a UIElement or
            // base-class reference still runs the base method, not this one.
            graph.sciChart.IsHitTestVisible = false;
        }

        /// <summary>
        /// Lets the chart receive mouse input again
        /// </summary>
        public void EnableMouseCapture()
        {
            graph.sciChart.IsHitTestVisible = true;
        }

        private readonly IDSOGraph graphManager;
        private SciGraph graph;
        public Graph(bool isOptical = false)
        {
            InitializeComponent();
            // The XAML bindings (CoordinatesVisibility, XMousePosition, YMousePosition) resolve
            // against this control itself.
            DataContext = this;
            // The Y unit depends on the acquisition type: optical channels report power,
            // electrical channels report voltage.
            YUnit = isOptical ? " μW" : " mV";
            graph = new SciGraph(isOptical);
            graph.MousePositionChanged += MousePositionChangedHandler;
            graph.Name = "graph";
            graph.XUnit = "";
            graph.IsColorGraded = false;
            graph.IsPeriodic = false;
            graph.LightTheme = false;
            graph.DesiredAspectRatio = Double.NaN;
            graph.UpdateGraphFrameRate(10);
            graph.EnablePanAndZoom();
            graph.EnableDirectXRenderer();
            graph.EnableMouseWheelZoom();
            graph.AcceptsUnsortedData = true;
            graph.ChangeOverviewVisibility(false);
            // The theme is read once here; a later theme change is not applied to this chart by
            // this constructor.
            graph.SetGraphTheme(App.Context.UserSettings.Theme == MLThemes.Themes.Light ? GraphTheme.Light : GraphTheme.Dark);
            graph.VisibleRangeUpdated += VisibleRangeUpdated;
            // graphManager and graph refer to the same instance. graphManager is readonly and is not cleared by Dispose.
            graphManager = graph;
            graph.SnapsToDevicePixels = true;
            graph.Padding = new Thickness(2);

            graph.Margin = new Thickness(0, 10, 0, 5);
            // NaN size lets the chart stretch to fill its grid cell instead of keeping a fixed
            // size.
            graph.Width = double.NaN;
            graph.Height = double.NaN;
            Grid.SetRow(graph, 0);
            // Spanning all three columns of grdGraph gives the chart the full width. The
            // coordinate overlay is a sibling grid in the same row, aligned top-right above it.
            Grid.SetColumnSpan(graph, 3);
            this.grdGraph.Children.Add(graph);
        }

        /// <summary>
        /// Used to change X axis unit
        /// </summary>
        /// <param name="value"></param>
        public void ChangeXUnit(string value)
        {
            XUnit = value;
        }

        /// <summary>
        /// Used to change Y axis unit
        /// </summary>
        /// <param name="value"></param>
        public void ChangeYUnit(string value)
        {
            YUnit = value;
        }

        /// <summary>
        /// Mouse position changed event handler based on the mouse's movement on the graph canvas
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void MousePositionChangedHandler(double x, double y)
        {
            // Raw x arrives in seconds unless the unit is "GHz"; for example, 2.5E-11 × 1E12 = 25
            // ps. The comparison is exact, so only the plain string "GHz" (no leading space,
            // unlike the " ps" default) skips the scaling.
            XMousePosition = Math.Round(x * (XUnit == "GHz" ? 1 : 1E12), 3);
            YMousePosition = Math.Round(y, 3);
        }

        public event EventHandler OnGraphPopup;

        private void Display_Popup(object sender, EventArgs e)
        {
            OnGraphPopup?.Invoke(sender, e);
        }

        public event RoutedEventHandler OnShowPopup;

        private void PopupMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnShowPopup?.Invoke(sender, e);
        }

        /// <summary>
        /// Used to set size of the graph dynamically
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetSize(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Event triggered when a new data is acquired and graph is plotted with that data
        /// </summary>
        /// <param name="axisName"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void VisibleRangeUpdated(string axisName, double min, double max)
        {
            // Forwarded with this control as sender so a listener handling several graphs can tell
            // them apart.
            GraphVisibleRangeUpdated?.Invoke(this, axisName, min, max);
        }

        /// <summary>
        /// Used to clear the data on the graph
        /// </summary>
        public void RemoveGraph()
        {
            (graphManager as SciGraph).ClearGraph();
        }

        /// <summary>
        /// used to save graph data, presently not used
        /// </summary>
        public void Save()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether play/pause button should show Play or Pause
        /// </summary>
        public string SciStatusButton
        {
            get { return (string)GetValue(SciStatusButtonProperty); }
            // Defaults to "Play" through the property metadata.
            set { SetValue(SciStatusButtonProperty, value); }
        }

        /// <summary>
        /// The Dependency Property for SciStatusButton
        /// </summary>
        private static readonly DependencyProperty SciStatusButtonProperty =
            DependencyProperty.Register("SciStatusButton", typeof(string), typeof(Graph),
                new PropertyMetadata() { DefaultValue = "Play" });

        /// <summary>
        /// The Dependency Property for SciRenderTime
        /// </summary>
        private static readonly DependencyProperty SciRenderTimeProperty =
            DependencyProperty.Register("SciRenderTime", typeof(string), typeof(Graph));

        /// <summary>
        /// Gets or sets a value indicating whether the rendering time 
        /// </summary>
        public string SciRenderTime
        {
            get { return (string)GetValue(SciRenderTimeProperty); }
            set { SetValue(SciRenderTimeProperty, value); }
        }

        public event GraphEventHandler OnClearGraph;
        public event GraphEventHandler OnResetZoomGraph;
        public event GraphEventHandler OnMarkerClick;
        public event GraphEventHandler OnHistogramClick;
        public delegate void ToggleButtonEventHandler(object sender, bool value);
        public event ToggleButtonEventHandler OnHandButtonClick;

        private void GraphControl_OnClearGraph(object sender, EventArgs e)
        {
            OnClearGraph?.Invoke(this, e);
        }

        private void GraphControls_OnResetZoomGraph(object sender, EventArgs e)
        {
            OnResetZoomGraph?.Invoke(this, e);
        }

        private void GraphControls_OnMarkerClick(object sender, EventArgs e)
        {
            OnMarkerClick?.Invoke(this, e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            // Preview tunnels before the chart sees the event. While the footer filter popup is
            // active, the first mouse-up only closes that state. Handled stops the chart from also
            // treating the click as a zoom or pan, and the chart modifiers are reset.
            if (MainController.GetManager().FooterPanelObj != null && MainController.GetManager().FooterPanelObj.FilterPopupInAction)
            {
                MainController.GetManager().FooterPanelObj.FilterPopupInAction = false;
                e.Handled = true;
                if (graphManager is SciGraph)
                    (graphManager as SciGraph).ResetCharModifers();
            }
        }
        private void GraphControls_MouseEnter(object sender, MouseEventArgs e)
        {
            ShowGraphToolbar = true;
        }

        private void GraphControls_MouseLeave(object sender, MouseEventArgs e)
        {
            ShowGraphToolbar = false;
        }

        private void GraphControls_OnScreenshotTriggered(object sender, EventArgs e)
        {
            // Cancelling the dialog does nothing, and no confirmation is shown.
            System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog();
            save.Filter = "png files (*.png)|*.png";
            if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only grdGraph is captured, so the coordinate overlay and the toolbar row are not
                // part of the image.
                DSOGen3.UIHelpers.TakeScreenShot(grdGraph, save.FileName);
                MLMsgBox.Show("DSO", "Screenshot saved successfully", MessageBoxButton.OK);
            }
        }

        public bool GetMarkersLocation(ref double markerX1, ref double markerX2, ref double markerY1, ref double markerY2)
        {
            return this.GraphManager.GetMarkersLocation(ref markerX1, ref markerX2, ref markerY1, ref markerY2);
        }

        private void GraphControls_OnHandButtonClicked(object sender, bool value)
        {
            // Subscribers are notified before the chart's mouse tool is switched.
            OnHandButtonClick?.Invoke(sender, value);
            // true selects panning; false removes the tool, so dragging neither pans nor is
            // handled by a pan tool.
            if (value)
                graph.sciChart.MouseTool = MouseToolType.Pan;
            else
                graph.sciChart.MouseTool = MouseToolType.None;
        }

        /// <summary>
        /// Graph Coordinates Visibility when on mouse enter
        /// </summary>
        public Visibility CoordinatesVisibility { get; set; }

        /// <summary>
        /// The auto-property does not notify by itself, so every change must raise PropertyChanged
        /// by hand, as both mouse handlers do. Its default is Visible, the first value of
        /// Visibility, until the first mouse leave.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.CoordinatesVisibility = Visibility.Visible;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CoordinatesVisibility"));
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.CoordinatesVisibility = Visibility.Collapsed;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CoordinatesVisibility"));
        }

        private void GraphControls_OnHistogramClick(object sender, EventArgs e)
        {
            OnHistogramClick?.Invoke(this, e);
        }
    }
}
