// Stand-in for the oscilloscope SDK's captured signal: one tree of signal data per channel, keyed by filter template id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Fenlato.DSO.DotNet.SystemFramework
{
    public class Signal : IDisposable
    {
        internal Signal(IList<SignalData> data)
        {
            Data = data;
            foreach (SignalData root in data.Where(d => d != null))
            {
                root.SetParentSignal(this);
            }
        }

        public IList<SignalData> Data { get; }

        public SignalData FindById(string id)
        {
            return Data.Where(d => d != null).Select(d => d.FindById(id)).FirstOrDefault(d => d != null);
        }

        // The samples are managed arrays, so there is nothing to release.
        public void Dispose()
        {
        }
    }

    public class SignalData
    {
        private readonly double bitTime;

        internal SignalData(string id, double[] x, double[] y, double bitTime)
        {
            Id = id;
            xPattern = x;
            yValues = y;
            this.bitTime = bitTime;
            xEyeDoubled = x.Select(t => t % (2 * bitTime)).ToArray();
            yValuesDoubled = y;
        }

        public string Id { get; }
        public Signal ParentSignal { get; internal set; }
        public SignalData ParentSignalData { get; private set; }
        public List<SignalData> ChildSignals { get; } = new List<SignalData>();
        public double[] xPattern { get; }
        public double[] yValues { get; }
        public double[] xEyeDoubled { get; }
        public double[] yValuesDoubled { get; }
        public double[] xEyeDoubledSmoothed { get; }
        public double[] yValuesDoubledSmoothed { get; }
        public double[,] heatMap { get; }
        public double[,] heatMapPattern { get; }
        public double[] PointsDist { get; }
        public Dictionary<double, int> jitterData { get; } = new Dictionary<double, int>();
        public Dictionary<double, Complex> s21Data { get; internal set; }
        public bool ShouldCalculateSParam { get; set; }

        // A filter is not rebuilt: its output carries its input's samples under the filter template's id.
        internal SignalData PassThrough(string id)
        {
            SignalData output = new SignalData(id, xPattern, yValues, bitTime) { ParentSignalData = this, ParentSignal = ParentSignal };
            ChildSignals.RemoveAll(c => c.Id == id);
            ChildSignals.Add(output);
            return output;
        }

        internal void SetParentSignal(Signal signal)
        {
            ParentSignal = signal;
            ChildSignals.ForEach(c => c.SetParentSignal(signal));
        }

        public SignalData FindById(string id)
        {
            return Id == id ? this : ChildSignals.Select(c => c.FindById(id)).FirstOrDefault(c => c != null);
        }

        public void ReplaceById(string id, SignalData data)
        {
            SignalData old = FindById(id);
            if (old?.ParentSignalData != null)
            {
                List<SignalData> siblings = old.ParentSignalData.ChildSignals;
                siblings[siblings.IndexOf(old)] = data;
                data.ParentSignalData = old.ParentSignalData;
                data.ParentSignal = ParentSignal;
            }
        }

        public double[] GetNativeYValues()
        {
            return yValues.ToArray();
        }

        public Dictionary<double, Complex> GetNativeS21Data()
        {
            return s21Data;
        }

        // Crossings of the mean level, interpolated between samples and taken modulo the bit time, counted in 100 bins
        // keyed by bin start in seconds.
        internal void FillJitterHistogram()
        {
            double step = bitTime / 100;
            int[] counts = new int[100];
            double mean = yValues.Average();
            for (int i = 1; i < yValues.Length; i++)
            {
                if (yValues[i - 1] < mean != yValues[i] < mean)
                {
                    double t = xPattern[i - 1] + (mean - yValues[i - 1]) / (yValues[i] - yValues[i - 1]) * (xPattern[i] - xPattern[i - 1]);
                    counts[Math.Min(99, (int)((t % bitTime + bitTime) % bitTime / step))]++;
                }
            }
            jitterData.Clear();
            for (int bin = 0; bin < 100; bin++)
            {
                jitterData[bin * step] = counts[bin];
            }
        }

        // Counts the samples inside the marker box, in 100 bins along the histogram's axis.
        public Dictionary<double, int> GenerateHistogram(Enum mode, bool isXHistogram, double x1, double x2, double y1, double y2, double bitTime, int rejectLessCount)
        {
            double[] x = (Mode)Convert.ToInt32(mode) == Mode.Eye ? xEyeDoubled : xPattern;
            double start = isXHistogram ? x1 : y1;
            double step = ((isXHistogram ? x2 : y2) - start) / 100;
            if (!(step > 0))
            {
                return new Dictionary<double, int> { { start, 0 } };
            }
            Dictionary<double, int> bins = Enumerable.Range(0, 100).ToDictionary(i => start + i * step, i => 0);
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] >= x1 && x[i] <= x2 && yValues[i] >= y1 && yValues[i] <= y2)
                {
                    int bin = Math.Min(99, (int)(((isXHistogram ? x[i] : yValues[i]) - start) / step));
                    bins[start + bin * step]++;
                }
            }
            return bins.ToDictionary(b => b.Key, b => b.Value < rejectLessCount ? 0 : b.Value);
        }
    }
}
