// Stand-in for the oscilloscope SDK's processing engine: one root filter template per channel, captures without hardware.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Fenlato.DSO.DotNet.SystemFramework
{
    public class CapturePartitionEventArgs : EventArgs
    {
        internal CapturePartitionEventArgs(Signal signal)
        {
            Signal = signal;
        }

        public Signal Signal { get; }
        public bool Cancel { get; set; }
    }

    public class CaptureErrorEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class CaptureDoneEventArgs : EventArgs
    {
    }

    public class PulseResponseTap
    {
        public List<double[]> PulseResponse { get; set; } = new List<double[]>();
    }

    public class PulseResponseParams
    {
        public List<PulseResponseTap> Taps { get; } = new List<PulseResponseTap> { new PulseResponseTap() };
        public int MainTap { get; set; }
        public double NormalizeFactor { get; set; }
    }

    public class ProcessingEngine : Bindable
    {
        private readonly Fenlato.DSO.DotNet.Device device;
        private readonly FiltersTemplate[] roots;

        internal ProcessingEngine(Fenlato.DSO.DotNet.Device device)
        {
            this.device = device;
            DeviceConfiguration config = device.ConfigurationData;
            roots = Enumerable.Range(0, config.ChannelCount).Select(i => new FiltersTemplate("Channel " + (i + 1), "CH" + (i + 1))).ToArray();
            FiltersTemplates = new ObservableCollection<FiltersTemplate>(new FiltersTemplate[roots.Length]);
            ShowEnabledChannels();
            config.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(DeviceConfiguration.EnabledChannels))
                {
                    ShowEnabledChannels();
                }
            };
        }

        public event EventHandler<CapturePartitionEventArgs> OnCapturePartitionReceived;
        public event EventHandler<CaptureDoneEventArgs> OnPhaseShifterCaptureDone;
        public event EventHandler<CaptureErrorEventArgs> OnPhaseShifterPartitionError;

        public ObservableCollection<FiltersTemplate> FiltersTemplates { get; }
        public PulseResponseParams PulseResponseFilterParams { get; } = new PulseResponseParams();
        public bool IsCapturing { get => Get<bool>(); set => Set(value); }

        // A disabled channel has no root template.
        private void ShowEnabledChannels()
        {
            bool[] active = device.ConfigurationData.ActiveChannels;
            for (int i = 0; i < roots.Length; i++)
            {
                FiltersTemplates[i] = active[i] ? roots[i] : null;
            }
        }

        // The partition arrives before the call returns; the capture-done event follows on a worker thread, as the
        // device's capture thread would raise it after the acquisition: once the capturing thread has gone on to wait
        // for it (the continuous loop's Monitor.Wait), or after 100 ms for a caller that does not wait.
        public Signal GetSingleSignal()
        {
            IsCapturing = true;
            Signal signal = Capture();
            IsCapturing = false;
            OnCapturePartitionReceived?.Invoke(this, new CapturePartitionEventArgs(signal));
            Thread capturingThread = Thread.CurrentThread;
            Task.Run(() =>
            {
                SpinWait.SpinUntil(() => (capturingThread.ThreadState & ThreadState.WaitSleepJoin) != 0, 100);
                OnPhaseShifterCaptureDone?.Invoke(this, new CaptureDoneEventArgs());
            });
            return signal;
        }

        public SignalData ApplySingleFilter(FiltersTemplate filtersTemplate, SignalData input)
        {
            return input.PassThrough(filtersTemplate.Id);
        }

        public void RemoveFilter(FiltersTemplate filtersTemplate, SignalData signalData)
        {
            filtersTemplate.Parent.Children.Remove(filtersTemplate);
            signalData?.ParentSignalData.ChildSignals.Remove(signalData);
        }

        // Random and periodic jitter are not worked out; the jitter data is the histogram of the threshold crossings.
        public void CalculateRjAndPj(SignalData signalData)
        {
            signalData.FillJitterHistogram();
        }

        private Signal Capture()
        {
            DeviceConfiguration config = device.ConfigurationData;
            double bitTime = config.BitTime;
            List<SignalData> data = new List<SignalData>();
            for (int channel = 0; channel < FiltersTemplates.Count; channel++)
            {
                FiltersTemplate root = FiltersTemplates[channel];
                if (root == null)
                {
                    data.Add(null);
                    continue;
                }
                double[] x;
                double[] y;
                if (device.SimulationData != null)
                {
                    x = device.SimulationData.Samples.Select(s => s.X).ToArray();
                    y = device.SimulationData.Samples.Select(s => s.Y).ToArray();
                }
                else
                {
                    GeneratePattern(config, out x, out y);
                }
                SignalData rootData = new SignalData(root.Id, x, y, bitTime);
                AddFiltered(root, rootData);
                data.Add(rootData);
            }
            return new Signal(data);
        }

        private void AddFiltered(FiltersTemplate template, SignalData input)
        {
            foreach (FiltersTemplate child in template.Children)
            {
                AddFiltered(child, input.PassThrough(child.Id));
            }
        }

        // Without hardware, a live capture is the configured pattern as an ideal PRBS7 waveform.
        private static void GeneratePattern(DeviceConfiguration config, out double[] x, out double[] y)
        {
            int samplesPerBit = Math.Max(1, config.samplesPerBit);
            int count = config.PatternLength * samplesPerBit;
            int levels = config.SignalCoding == SignalCodingEnum.PAM4 ? 4 : 2;
            x = new double[count];
            y = new double[count];
            int lfsr = 0x7F;
            int symbol = 0;
            for (int i = 0; i < count; i++)
            {
                if (i % samplesPerBit == 0)
                {
                    symbol = 0;
                    for (int b = 0; b < (levels == 4 ? 2 : 1); b++)
                    {
                        int bit = (lfsr >> 6 ^ lfsr >> 5) & 1;
                        lfsr = (lfsr << 1 | bit) & 0x7F;
                        symbol = symbol << 1 | bit;
                    }
                }
                x[i] = i * config.BitTime / samplesPerBit;
                y[i] = (2.0 * symbol / (levels - 1) - 1) * 0.2;
            }
        }
    }
}
