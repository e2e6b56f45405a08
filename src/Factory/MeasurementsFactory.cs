/*
 * Turns computed measurement graphics into annotations on a graph. Draw walks the graphic items in
 * four passes (points, masks, areas, then lines) and skips any item with null points or NaN
 * coordinates. It hands each remaining item to LineMeasurementFactory.Draw under a name built from
 * the graph, the measurement and a running counter. That call draws only when a selected
 * measurement of the current mode appears in the name. Remove passes the graph-plus-measurement
 * name on to LineMeasurementFactory.Remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using DSOGen3.Sections;
using DSOGraphManager;
using Fenlato.DSO.DotNet.SystemFramework;

namespace DSOGen3.Factory
{
    public abstract class MeasurementsFactory : IDisposable
    {
        /// <summary>
        /// Counter shared by every call on every graph and never reset here, so each drawn element
        /// gets a fresh suffix; items skipped for null or NaN points do not consume a number.
        /// </summary>
        private static int elementNumber = 1;

        public static void Draw(MeasurementItemUI measurementItemUI, MeasurementGraphicItem[] measurementGraphics, Graph g)
        {
            if (App.Context.SelectedMeasurements.Count > 0)
            {
                if (g.DeviceSignal == null)
                    return;

                // Prefix shared by every element of this measurement on this graph; for example,
                // with elementNumber at 5, two valid points then one valid area become names
                // ending _5, _6 and _7, leaving the counter at 8.
                string baseName = g.Name + measurementItemUI.ToString();

                foreach (var pointMeasurement in measurementGraphics.Where((mtr) => mtr.Type == MeasurementGraphicType.POINT))
                {
                    if (pointMeasurement.points != null)
                    {
                        // A single NaN coordinate drops the whole point item, not just the bad
                        // vertex.
                        if (!pointMeasurement.points.Any((p) => Double.IsNaN(p.x) || Double.IsNaN(p.y)))
                        {
                            LineMeasurementFactory.Draw($"{baseName}_{elementNumber}", pointMeasurement.points.Select((p) => p.x).ToArray(), pointMeasurement.points.Select((p) => p.y).ToArray(), Color.FromRgb(255, 0, 0), g, AnnotationType.LINE, true);
                            elementNumber++;
                        }
                    }
                }

                foreach (var gateMeasurement in measurementGraphics.Where((mtr) => mtr.Type == MeasurementGraphicType.MASK))
                {
                    if (gateMeasurement.points != null)
                    {
                        if (!gateMeasurement.points.Any((p) => Double.IsNaN(p.x) || Double.IsNaN(p.y)))
                        {
                            LineMeasurementFactory.Draw($"{baseName}_{elementNumber}", gateMeasurement.points.Select((p) => p.x).ToArray(), gateMeasurement.points.Select((p) => p.y).ToArray(), Color.FromRgb(255, 0, 0), g, AnnotationType.MASK, true);
                            elementNumber++;
                        }
                    }
                }

                foreach (var areaMeasurement in measurementGraphics.Where((mtr) => mtr.Type == MeasurementGraphicType.AREA))
                {
                    // Areas use separate xValues and yValues arrays instead of points; an empty
                    // xValues array or any NaN in either array skips the item.
                    if (areaMeasurement.xValues.Length > 0 && !areaMeasurement.xValues.Any((x) => Double.IsNaN(x)) && !areaMeasurement.yValues.Any((y) => Double.IsNaN(y)))
                    {
                        string areaMeasurementName = $"{baseName}_{elementNumber}";
                        // These two named areas are drawn in a fixed orange; other areas take the
                        // color mapped to this measurement in Common.MeasurementColor.
                        if (areaMeasurement.name == "OpenEyeMask" || areaMeasurement.name == "MaskMeasurement")
                        {
                            LineMeasurementFactory.Draw(areaMeasurementName, areaMeasurement.xValues, areaMeasurement.yValues, Color.FromRgb(255, 165, 0), g, AnnotationType.AREA, true);
                        }
                        else
                        {
                            LineMeasurementFactory.Draw(areaMeasurementName, areaMeasurement.xValues, areaMeasurement.yValues, Common.MeasurementColor[measurementItemUI], g, AnnotationType.AREA, true);
                        }
                        elementNumber++;
                    }
                }

                foreach (var lineMeasurement in measurementGraphics.Where((mtr) => mtr.Type == MeasurementGraphicType.LINE))
                {
                    if (lineMeasurement.points != null)
                    {
                        if (!lineMeasurement.points.Any((p) => Double.IsNaN(p.x) || Double.IsNaN(p.y)))
                        {
                            string lineMeasurementName = $"{baseName}_{elementNumber}";
                            // Both branches use AnnotationType.MARGIN with alpha 77 of 255, about
                            // 30 percent opacity; only the color tells a "with_margin" line from
                            // the others.
                            if (lineMeasurement.name == "with_margin")
                            {
                                LineMeasurementFactory.Draw(lineMeasurementName, lineMeasurement.points.Select((p) => p.x).ToArray(), lineMeasurement.points.Select((p) => p.y).ToArray(), Color.FromArgb(77, 119, 136, 153), g, AnnotationType.MARGIN, true);
                            }
                            else
                            {
                                LineMeasurementFactory.Draw(lineMeasurementName, lineMeasurement.points.Select((p) => p.x).ToArray(), lineMeasurement.points.Select((p) => p.y).ToArray(), Color.FromArgb(77, 219, 112, 147), g, AnnotationType.MARGIN, true);
                            }
                            elementNumber++;
                        }
                    }
                }
            }
        }
        public static void Remove(MeasurementItemUI measurementItemUI, Graph g, bool resetZoom = true)
        {
            LineMeasurementFactory.Remove((g.Name + measurementItemUI.ToString()), g, resetZoom);
        }

        public void Dispose()
        {
        }
    }
}
