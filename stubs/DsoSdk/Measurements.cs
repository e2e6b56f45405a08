// Stand-in for the oscilloscope SDK's measurements: not rebuilt, every requested measurement gives a result with no items.
using System;
using System.Collections.Generic;
using System.Linq;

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
            return measurements.Distinct().ToDictionary(m => m, m => new MeasurementResult());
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
    }

    public class PatternLockFailed : Exception
    {
    }
}
