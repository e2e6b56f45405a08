// Stand-in for the oscilloscope SDK's measurements: not rebuilt, each requested measurement gives one simple figure of the samples.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Fenlato.DSO.DotNet.SystemFramework
{
    public enum MeasurementGraphicType
    {
        POINT,
        MASK,
        AREA,
        LINE
    }

    public enum maskType
    {
        Hexagon
    }

    public struct GraphicPoint
    {
        public double x;
        public double y;
    }

    public class MeasurementGraphicItem
    {
        public MeasurementGraphicType Type { get; set; }
        public string name { get; set; }
        public GraphicPoint[] points { get; set; }
        public double[] xValues { get; set; }
        public double[] yValues { get; set; }
    }

    public class MeasurementItem
    {
        public double[] Value { get; set; }
        public double[] DisplayValue { get; set; }
        public string Unit { get; set; }
        public string DisplayName { get; set; }
    }

    public class MeasurementResult
    {
        public Dictionary<MeasurementItemType, MeasurementItem> ItemsValues { get; } = new Dictionary<MeasurementItemType, MeasurementItem>();
        public MeasurementGraphicItem[] Graphics { get; } = new MeasurementGraphicItem[0];
    }

    public class MaskConfig
    {
        public maskType MaskType { get; set; }
        public double marginPercent { get; set; }
        public double targetHitRatio { get; set; }
        public string x1 { get; set; }
        public string x2 { get; set; }
        public string x3 { get; set; }
        public string x4 { get; set; }
        public string x5 { get; set; }
        public string x6 { get; set; }
        public string y0 { get; set; }
        public string y1 { get; set; }
        public string y2 { get; set; }
        public string y3 { get; set; }
        public string y4 { get; set; }
        public string y5 { get; set; }
        public string y6 { get; set; }
    }

    public static class Measurements
    {
        public static Dictionary<MeasurementItemUI, MeasurementResult> Apply(MeasurementItemUI[] measurements, Enum mode, DeviceConfiguration config, SignalData signal, int channel, MaskConfig mask)
        {
            if (signal == null)
            {
                throw new MeasurementCalculationFailed("No signal to measure");
            }
            if (signal.yValues.Min() == signal.yValues.Max())
            {
                throw new MeasurementCalculationFailed("The signal's samples are flat");
            }
            return measurements.Distinct().ToDictionary(m => m, m =>
            {
                MeasurementResult result = new MeasurementResult();
                if (Regex.IsMatch(m.ToString(), "Time|TRise|TFall", RegexOptions.IgnoreCase))
                {
                    result.ItemsValues[MeasurementItemType.TransitionTime] = Item(TransitionTime(signal) * 1E12, "ps", "Mean 20-80% transition");
                }
                else
                {
                    double low, high;
                    Levels(signal.yValues, out low, out high);
                    string unit = config.IsOptical.ElementAtOrDefault(channel) ? "μW" : "mV";
                    result.ItemsValues[MeasurementItemType.LevelDifference] = Item(high - low, unit, "High - low level");
                }
                return result;
            });
        }

        private static MeasurementItem Item(double value, string unit, string name)
        {
            return new MeasurementItem { Value = new[] { value }, DisplayValue = new[] { value }, Unit = unit, DisplayName = name };
        }

        // The low and high levels are the means of the samples below and above the mid level.
        private static void Levels(double[] y, out double low, out double high)
        {
            double mid = (y.Min() + y.Max()) / 2;
            low = y.Where(v => v <= mid).Average();
            high = y.Where(v => v > mid).Average();
        }

        // Mean time, in seconds, a rising or falling edge takes from 20 % to 80 % of the way between the low and high levels.
        private static double TransitionTime(SignalData signal)
        {
            double[] x = signal.xPattern;
            double[] y = signal.yValues;
            double low, high;
            Levels(y, out low, out high);
            double level20 = low + 0.2 * (high - low);
            double level80 = low + 0.8 * (high - low);
            Func<double, int> band = v => v < level20 ? 0 : v > level80 ? 2 : 1;
            Func<int, int, double> cross = (i, outerBand) => x[i - 1] + ((outerBand == 0 ? level20 : level80) - y[i - 1]) / (y[i] - y[i - 1]) * (x[i] - x[i - 1]);
            List<double> times = new List<double>();
            double start = double.NaN;
            int from = 1;
            for (int i = 1; i < y.Length; i++)
            {
                int before = band(y[i - 1]);
                int after = band(y[i]);
                if (before != after && before != 1)
                {
                    start = cross(i, before);
                    from = before;
                }
                if (before != after && after != 1)
                {
                    if (after != from && !double.IsNaN(start))
                    {
                        times.Add(cross(i, after) - start);
                    }
                    start = double.NaN;
                }
            }
            if (times.Count == 0)
            {
                throw new MeasurementCalculationFailed("The signal has no complete transition");
            }
            return times.Average();
        }
    }

    public class FileNotLoadedException : Exception
    {
        public FileNotLoadedException(string message) : base(message)
        {
        }
    }

    public class MeasurementCalculationFailed : Exception
    {
        internal MeasurementCalculationFailed(string message) : base(message)
        {
        }
    }

    public class PatternLockFailed : Exception
    {
    }
}
