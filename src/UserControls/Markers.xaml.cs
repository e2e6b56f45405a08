/*
 * Shows the positions of two graph markers as editable text and reports their horizontal and
 * vertical distance. The constructor subscribes to the graph manager's MarkersDrag event. Each
 * drag copies the marker coordinates into the X1, X2, Y1 and Y2 properties and then raises
 * G_MarkersDragOver. Each coordinate is held as a string dependency property for the text boxes,
 * with a double property wrapped around it that formats on set and parses on get. DrawMarkers
 * recomputes DeltaX and DeltaY from those parsed values, either on a click or once all four boxes
 * hold usable text. Dispose must be called to remove the drag subscription taken in the
 * constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DSOGen3.Sections;
using DSOGraphManager;
using ML;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for Markers.xaml
    /// </summary>
    public partial class Markers : UserControl, IDisposable, IMLVisual, IComponentConnector
    {
        /// <summary>
        /// Handler signature for G_MarkersDragOver; the argument passed is this control's Graph.
        /// </summary>
        public delegate void DragOverEventHandler(Graph g);
        
        #region Dependency properties

        public static readonly DependencyProperty GraphProperty = DependencyProperty.Register(
            "Graph", typeof (Graph), typeof (Markers));

        /// <summary>
        /// Registered under "_X1", the name of the private string property the text box binds to.
        /// X1 is a numeric view over that text, which is empty until a marker is placed.
        /// </summary>
        public static readonly DependencyProperty X1Property =
            DependencyProperty.Register(
            "_X1", typeof(string), typeof(Markers), new PropertyMetadata(""));

        /// <summary>
        /// Unlike the X registrations, no default is given, so _Y1 and _Y2 start as null until a
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty Y1Property =
            DependencyProperty.Register(
            "_Y1", typeof(string), typeof(Markers));

        public static readonly DependencyProperty X2Property =
            DependencyProperty.Register(
            "_X2", typeof(string), typeof(Markers), new PropertyMetadata(""));

        public static readonly DependencyProperty Y2Property =
            DependencyProperty.Register(
            "_Y2", typeof(string), typeof(Markers));

        
        /// <summary>
        /// The deltas are stored as raw doubles; rounding is applied only when they are read back.
        /// </summary>
        public static readonly DependencyProperty DeltaXProperty =
            DependencyProperty.Register(
            "DeltaX", typeof(double), typeof(Markers));


        public static readonly DependencyProperty DeltaYProperty =
            DependencyProperty.Register(
            "DeltaY", typeof(double), typeof(Markers));

        #endregion

        /// <summary>
        /// Raised at the end of every drag notification, even when GetMarkersLocation reported
        /// failure and the coordinates were left unchanged.
        /// </summary>
        public event DragOverEventHandler G_MarkersDragOver;


        /// <summary>
        /// graph may be null; then no drag subscription is made, and DrawMarkers and the
        /// text-change handler do nothing.
        /// </summary>
        public Markers(Graph graph)
        {
            InitializeComponent();
            Graph = graph;
            if (graph != null)
            {
                graph.GraphManager.MarkersDrag += GraphManager_MarkersDrag;
            }
        }

        void GraphManager_MarkersDrag(object sender, EventArgs e)
        {
            // The locals start as NaN and reach the properties only when GetMarkersLocation
            // returns true, so on failure the boxes keep their old text.
            double x1 = Double.NaN;
            double x2 = Double.NaN;
            double y1 = Double.NaN;
            double y2 = Double.NaN;
            
            // The arguments go in the order x1, x2, y1, y2, not grouped by marker.
            if (Graph.GraphManager.GetMarkersLocation(ref x1, ref x2, ref y1, ref y2))
            {
                // These setters only reformat the text; they do not touch DeltaX or DeltaY, which
                // change only through DrawMarkers.
                X1 = x1;
                X2 = x2; 
                Y1 = y1;
                Y2 = y2;
            }
            
            if (G_MarkersDragOver != null)
                G_MarkersDragOver(Graph);
        }

        #region Bindable Properties

        /// <summary>
        /// The setter is private, so the graph is fixed at construction and Dispose unsubscribes
        /// from the same GraphManager the constructor subscribed to.
        /// </summary>
        public Graph Graph
        {
            get
            {
                return (Graph) GetValue(GraphProperty);
            }
            private set
            {
                SetValue(GraphProperty, value);
            }
        }

        public double X1
        {
            get
            {
                // Mantissa and exponent are parsed apart so partial entries still give a number.
                // "1.5E-05" gives 1.5 × 10^-5, a trailing "2E" gives 2, and "2E-" takes the
                // exponent as -1, giving 0.2. Only an uppercase E is recognised, and empty text or
                // a partial mantissa such as "." throws a FormatException.
                double xExp = 0;
                // For "3E2" the E is at index 1, below Length - 1 = 2, so the exponent text "2" is
                // parsed and the result is 3 × 100 = 300.
                if (_X1.IndexOf('E') != -1 && _X1.IndexOf('E') < _X1.Length -1)
                {
                    xExp = Convert.ToDouble(_X1.Substring(_X1.IndexOf('E') + 1).Equals("-")? "-1" : _X1.Substring(_X1.IndexOf('E') + 1));
                }
                // The mantissa is everything before the first E, or the whole text when there is
                // none.
                return Convert.ToDouble(_X1.Substring(0,_X1.IndexOf('E')==-1?_X1.Length:_X1.IndexOf('E')))*Math.Pow(10,xExp);
            }
            set
            {
                // The value is rounded to 13 decimal places and formatted with the default
                // ToString, which gives exponent form for small values, for example 0.00001
                // becomes "1E-05"; the getter reads such an E suffix back. Both directions use the
                // current culture's decimal separator.
                _X1 = Math.Round(value,13).ToString();
            }
        }
        string _X1
        {
            get
            {
                return (string)GetValue(X1Property);
            }
            set
            {
                SetValue(X1Property, value);
            }
        }
        public double Y1
        {
            get
            {
                // Y values get no exponent handling and are rounded to 3 decimal places both when
                // written and when read, so 1.23456 is stored as "1.235"; text such as "-" throws
                // a FormatException.
                return Math.Round(Convert.ToDouble(_Y1), 3);
            }
            set
            {
                _Y1 = Math.Round(value,3).ToString();
            }
        }
        string _Y1
        {
            get
            {
                return (string)GetValue(Y1Property);
            }
            set
            {
                SetValue(Y1Property, value);
            }
        }
        /// <summary>
        /// Same E-splitting parse and 13-place rounding as X1, applied to _X2.
        /// </summary>
        public double X2
        {
            get
            {
                double xExp=0;
                if (_X2.IndexOf('E') != -1 && _X2.IndexOf('E') < _X2.Length -1)
                {
                    xExp = Convert.ToDouble(_X2.Substring(_X2.IndexOf('E') + 1).Equals("-")? "-1" : _X2.Substring(_X2.IndexOf('E') + 1));
                }
                return Convert.ToDouble(_X2.Substring(0, _X2.IndexOf('E') == -1 ? _X2.Length : _X2.IndexOf('E'))) * Math.Pow(10, xExp);
            }
            set
            {
                _X2 = Math.Round(value,13).ToString();
            } 
        }
        string _X2
        {
            get
            {
                return (string)GetValue(X2Property);
            }
            set
            {
                SetValue(X2Property, value);
            }
        }
        /// <summary>
        /// Same 3-place handling as Y1, applied to _Y2.
        /// </summary>
        public double Y2
        {
            get
            {
                return Math.Round(Convert.ToDouble(_Y2), 3);
            }
            set
            {
                _Y2 = Math.Round(value,3).ToString();
            }
        }
        string _Y2
        {
            get
            {
                return (string)GetValue(Y2Property);
            }
            set
            {
                SetValue(Y2Property, value);
            }
        }
        public double DeltaX
        {
            get
            {
                // Rounded to 13 places to match the X precision, while DeltaY uses 3 places to
                // match Y; the stored value itself stays unrounded.
                return Math.Round((double)GetValue(DeltaXProperty),13);
            }
            set
            {
                SetValue(DeltaXProperty, value);
            }
        }
        public double DeltaY
        {
            get
            {
                return Math.Round((double)GetValue(DeltaYProperty),3);
            }
            set
            {
                SetValue(DeltaYProperty,value);
            }
        }
        #endregion

        /// <summary>
        /// While a box is empty or holds a partial entry that does not parse, the deltas keep
        /// their last values.
        /// </summary>
        public void DrawMarkers()
        {
            // With no graph the deltas are never computed.
            if (Graph!=null)
            {
                try
                {
                    // The order matters for the catch. If an X box fails to parse, neither delta
                    // changes. If only a Y box fails, DeltaX has already been updated.
                    DeltaX = X2 - X1;
                    DeltaY = Y2 - Y1;
                }
                catch (FormatException)
                {
                }
            }
        }

        void marker_OnClick(object sender, RoutedEventArgs e)
        {
            DrawMarkers();
        }

        private void MLTextBox_OnTextChange(object sender, TextChangedEventArgs e)
        {
            // Skips redrawing while any box is empty or holds only a minus sign, the states a
            // number passes through while typing a negative value. Other partial text still
            // reaches DrawMarkers and is absorbed by its FormatException catch. The check reads
            // the text boxes directly, not the _X1.._Y2 properties.
            if (Graph != null && txtX1.TextBoxContent != "" && txtX1.TextBoxContent != "-" && txtY1.TextBoxContent != "" && txtY1.TextBoxContent != "-" && txtX2.TextBoxContent != "" && txtX2.TextBoxContent != "-" && txtY2.TextBoxContent != "" && txtY2.TextBoxContent != "-")
            {
                DrawMarkers();
            }
        }

        public void Dispose()
        {
            if (Graph != null)
            {
                // Removes the handler added in the constructor; without this, the graph manager
                // keeps a reference to this control.
                Graph.GraphManager.MarkersDrag -= GraphManager_MarkersDrag;
            }
        }
        

        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
        }

        public void ChangeVisual(DependencyObject obj, string resourcePath)
        {
        }
    }
}
