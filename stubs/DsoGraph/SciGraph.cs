// Stand-in for the vendor's chart control library: a WPF element that keeps what it is given and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Fenlato.UIUtilities.Chart;

namespace Fenlato.UIUtilities.Chart
{
    public enum MouseToolType
    {
        None,
        Pan
    }

    public class ChartSurface : Canvas
    {
        public MouseToolType MouseTool { get; set; }

        public ChartSurface()
        {
            Background = Brushes.Transparent;
        }
    }
}

namespace DSOGraphManager
{
    public enum InitialGraphType
    {
        ColorGraded,
        BlackAndWhite,
        ColorGradedEye,
        NRZPAM4,
        S21,
        Jitter
    }

    public enum AnnotationType
    {
        LINE,
        MASK,
        AREA,
        MARGIN,
        Polygon,
        FilledPolygon
    }

    public enum GraphTheme
    {
        Light,
        Dark
    }

    public class TimeLabelProvider
    {
    }

    public interface IDSOGraph
    {
        event EventHandler MarkersDrag;
        void SetupGraph(string name, InitialGraphType type, Color color);
        void Draw(string name, double[] x, double[] y, InitialGraphType type, bool updateTicks, Color color, double[,] heatMap = null);
        void RefreshGraphCurveColor(string name, InitialGraphType type, Color color, double[] x, double[] y, double[,] heatMap, double[] pointsDistribution, string suffix);
        void SetSeriesVisibility(string name, bool visible);
        void AddAnnotation(string name, AnnotationType type, Color color, bool fill, double[] x, double[] y, int layer = 0);
        void HideAnnotation(string name, bool resetZoom = false);
        void AddMarkers(int index, double x1, double x2, double y1, double y2);
        bool GetMarkersLocation(ref double x1, ref double x2, ref double y1, ref double y2);
        void RemoveMarkers();
        void ResetVisibleRange(double xMin = 0, double xMax = 0, double yMin = 0, double yMax = 0);
        void SetXUnitLabel(string label);
        void SetYUnitLabel(string label);
        void SetXShowUnit(bool show);
        void SetYShowUnit(bool show);
        void SetXUnitLabelProvider(TimeLabelProvider provider);
        void SetYUnitLabelProvider(TimeLabelProvider provider);
        void UpdateAxis();
        void Refresh(int delay);
    }

    public class SciGraph : UserControl, IDSOGraph
    {
        private class Item
        {
            public InitialGraphType GraphType;
            public AnnotationType? Annotation;
            public Color Color;
            public bool Fill;
            public bool Visible = true;
            public double[] X;
            public double[] Y;
            public double[,] HeatMap;
        }

        private class Axis
        {
            public string Name;
            public string Unit;
            public bool ShowUnit = true;
            public TimeLabelProvider LabelProvider;
            public double Min;
            public double Max;
        }

        public ChartSurface sciChart = new ChartSurface();

        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private readonly Axis xAxis = new Axis { Name = "XAxis" };
        private readonly Axis yAxis = new Axis { Name = "YAxis" };
        private double[] markers;
        private int dragMarker = -1;
        private Point dragStart;
        private bool panAndZoom;
        private bool wheelZoom;
        private bool rangeSet;

        public event Action<double, double> MousePositionChanged;
        public event Action<string, double, double> VisibleRangeUpdated;
        public event EventHandler MarkersDrag;

        public string XUnit
        {
            get { return xAxis.Unit; }
            set { xAxis.Unit = value; }
        }

        public bool IsColorGraded { get; set; }
        public bool IsPeriodic { get; set; }
        public bool LightTheme { get; set; }
        public double DesiredAspectRatio { get; set; }
        public bool AcceptsUnsortedData { get; set; }
        public bool DrawLines { get; set; }
        public string AxisXName { get { return xAxis.Name; } }
        public string AxisYName { get { return yAxis.Name; } }

        public SciGraph(bool isOptical)
        {
            yAxis.Unit = isOptical ? "μW" : "mV";
            Content = sciChart;
        }

        public void SetupGraph(string name, InitialGraphType type, Color color)
        {
            ClearGraph();
            items[name] = new Item { GraphType = type, Color = color, X = new double[0], Y = new double[0] };
        }

        /// <summary>
        /// Stores the arrays under the name, replacing any series of that name, and refits the
        /// axes; this stub renders nothing, whereas the chart control plots the data.
        /// </summary>
        public void Draw(string name, double[] x, double[] y, InitialGraphType type, bool updateTicks, Color color, double[,] heatMap = null)
        {
            items[name] = new Item { GraphType = type, Color = color, X = x, Y = y, HeatMap = heatMap };
            FitUnlessRangeSet();
            if (updateTicks)
            {
                UpdateAxis();
            }
        }

        public void RefreshGraphCurveColor(string name, InitialGraphType type, Color color, double[] x, double[] y, double[,] heatMap, double[] pointsDistribution, string suffix)
        {
            Item item;
            if (items.TryGetValue(name + type.ToString() + suffix, out item))
            {
                item.Color = color;
            }
        }

        public void SetSeriesVisibility(string name, bool visible)
        {
            Item item;
            if (items.TryGetValue(name, out item))
            {
                item.Visible = visible;
            }
        }

        public void AddAnnotation(string name, AnnotationType type, Color color, bool fill, double[] x, double[] y, int layer = 0)
        {
            items[name] = new Item { Annotation = type, Color = color, Fill = fill, X = x, Y = y };
            FitUnlessRangeSet();
        }

        // An annotation is hidden when its name contains the given text (a base name hides all its numbered parts).
        public void HideAnnotation(string name, bool resetZoom = false)
        {
            foreach (var item in items.Where(i => i.Value.Annotation != null && i.Key.Contains(name)))
            {
                item.Value.Visible = false;
            }
            if (resetZoom)
            {
                ResetVisibleRange();
                rangeSet = false;
            }
        }

        // NaN positions put the markers at one and two thirds of the visible range.
        public void AddMarkers(int index, double x1, double x2, double y1, double y2)
        {
            markers = new[]
            {
                double.IsNaN(x1) ? xAxis.Min + (xAxis.Max - xAxis.Min) / 3 : x1,
                double.IsNaN(x2) ? xAxis.Min + (xAxis.Max - xAxis.Min) * 2 / 3 : x2,
                double.IsNaN(y1) ? yAxis.Min + (yAxis.Max - yAxis.Min) / 3 : y1,
                double.IsNaN(y2) ? yAxis.Min + (yAxis.Max - yAxis.Min) * 2 / 3 : y2
            };
        }

        public bool GetMarkersLocation(ref double x1, ref double x2, ref double y1, ref double y2)
        {
            if (markers == null)
            {
                return false;
            }
            x1 = markers[0];
            x2 = markers[1];
            y1 = markers[2];
            y2 = markers[3];
            return true;
        }

        public void RemoveMarkers()
        {
            markers = null;
        }

        public void GetMinMax(ref double xStart, ref double xEnd, ref double yStart, ref double yEnd)
        {
            xStart = xAxis.Min;
            xEnd = xAxis.Max;
            yStart = yAxis.Min;
            yEnd = yAxis.Max;
        }

        public double GetActualGraphWidth()
        {
            return sciChart.ActualWidth;
        }

        // An empty range fits the axes to the data of the visible series and annotations.
        public void ResetVisibleRange(double xMin = 0, double xMax = 0, double yMin = 0, double yMax = 0)
        {
            if (xMin == xMax && yMin == yMax)
            {
                var visible = items.Values.Where(i => i.Visible).ToList();
                var xs = visible.SelectMany(i => i.X).Where(double.IsFinite).ToList();
                var ys = visible.SelectMany(i => i.Y).Where(double.IsFinite).ToList();
                if (xs.Count == 0 || ys.Count == 0)
                {
                    return;
                }
                xMin = xs.Min();
                xMax = xs.Max();
                yMin = ys.Min();
                yMax = ys.Max();
            }
            SetRange(xAxis, xMin, xMax);
            SetRange(yAxis, yMin, yMax);
        }

        public void SetXUnitLabel(string label)
        {
            xAxis.Unit = label;
        }

        public void SetYUnitLabel(string label)
        {
            yAxis.Unit = label;
        }

        public void SetXShowUnit(bool show)
        {
            xAxis.ShowUnit = show;
        }

        public void SetYShowUnit(bool show)
        {
            yAxis.ShowUnit = show;
        }

        public void SetXUnitLabelProvider(TimeLabelProvider provider)
        {
            xAxis.LabelProvider = provider;
        }

        public void SetYUnitLabelProvider(TimeLabelProvider provider)
        {
            yAxis.LabelProvider = provider;
        }

        public void UpdateAxis()
        {
            InvalidateVisual();
        }

        public void Refresh(int delay)
        {
            InvalidateVisual();
        }

        public void SetGraphTheme(GraphTheme theme)
        {
            LightTheme = theme == GraphTheme.Light;
        }

        public void ClearGraph()
        {
            items.Clear();
            markers = null;
        }

        public void ResetCharModifers()
        {
            dragMarker = -1;
            ReleaseMouseCapture();
        }

        public void UpdateGraphFrameRate(int framesPerSecond)
        {
        }

        public void EnableDirectXRenderer()
        {
        }

        public void ChangeOverviewVisibility(bool visible)
        {
        }

        public void EnablePanAndZoom()
        {
            panAndZoom = true;
        }

        public void EnableMouseWheelZoom()
        {
            wheelZoom = true;
        }

        public void Dispose()
        {
            ClearGraph();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            dragStart = e.GetPosition(sciChart);
            dragMarker = -1;
            if (markers != null)
            {
                double x = ToX(dragStart.X), y = ToY(dragStart.Y);
                double xTolerance = 5 * XPerPixel(), yTolerance = 5 * YPerPixel();
                for (int i = 0; i < 4; i++)
                {
                    if (Math.Abs(markers[i] - (i < 2 ? x : y)) <= (i < 2 ? xTolerance : yTolerance))
                    {
                        dragMarker = i;
                    }
                }
            }
            if (dragMarker >= 0 || (panAndZoom && sciChart.MouseTool == MouseToolType.Pan))
            {
                CaptureMouse();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point p = e.GetPosition(sciChart);
            MousePositionChanged?.Invoke(ToX(p.X), ToY(p.Y));
            if (!IsMouseCaptured)
            {
                return;
            }
            if (dragMarker >= 0)
            {
                markers[dragMarker] = dragMarker < 2 ? ToX(p.X) : ToY(p.Y);
                MarkersDrag?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                double dx = (dragStart.X - p.X) * XPerPixel(), dy = (p.Y - dragStart.Y) * YPerPixel();
                dragStart = p;
                SetRange(xAxis, xAxis.Min + dx, xAxis.Max + dx);
                SetRange(yAxis, yAxis.Min + dy, yAxis.Max + dy);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ResetCharModifers();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!wheelZoom)
            {
                return;
            }
            Point p = e.GetPosition(sciChart);
            double x = ToX(p.X), y = ToY(p.Y), factor = e.Delta > 0 ? 0.9 : 1.1;
            SetRange(xAxis, x - (x - xAxis.Min) * factor, x + (xAxis.Max - x) * factor);
            SetRange(yAxis, y - (y - yAxis.Min) * factor, y + (yAxis.Max - y) * factor);
        }

        // Until a range is set (reset, pan or zoom), the axes follow what the graph is drawn with.
        private void FitUnlessRangeSet()
        {
            if (!rangeSet)
            {
                ResetVisibleRange();
                rangeSet = false;
            }
        }

        private void SetRange(Axis axis, double min, double max)
        {
            rangeSet = true;
            axis.Min = min;
            axis.Max = max;
            VisibleRangeUpdated?.Invoke(axis.Name, min, max);
        }

        private double XPerPixel()
        {
            return (xAxis.Max - xAxis.Min) / sciChart.ActualWidth;
        }

        private double YPerPixel()
        {
            return (yAxis.Max - yAxis.Min) / sciChart.ActualHeight;
        }

        private double ToX(double pixel)
        {
            return xAxis.Min + pixel * XPerPixel();
        }

        private double ToY(double pixel)
        {
            return yAxis.Max - pixel * YPerPixel();
        }
    }
}
