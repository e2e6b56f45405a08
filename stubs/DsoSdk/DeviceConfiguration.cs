// Stand-in for the oscilloscope SDK's device configuration: holds what is set and raises PropertyChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Fenlato.DSP.DotNet;

namespace Fenlato.DSO.DotNet.SystemFramework
{
    public class ChannelSetting<T>
    {
        public T Value { get; set; }
    }

    public class ForcedLevel : ChannelSetting<bool>
    {
        public bool IsForced { get; set; }
    }

    public class OToEReceiverInfo
    {
        public OToEWavelength DefaultWavelength { get; set; }
        public Dictionary<OToEWavelength, double[]> Gains { get; } = new Dictionary<OToEWavelength, double[]>();
    }

    public class MeasurementConfiguration : Bindable
    {
        public double NRZThresholdHigh { get => Get<double>(); set => Set(value); }
        public double NRZThresholdLow { get => Get<double>(); set => Set(value); }
        public double PercentUIForLevels { get => Get<double>(); set => Set(value); }
        public double RtBerPercent { get => Get<double>(); set => Set(value); }
        public double ERCF { get => Get<double>(); set => Set(value); }
    }

    public class DeviceConfiguration : Bindable
    {
        private readonly double[][] vrmsGains;

        internal DeviceConfiguration(int channelCount)
        {
            ChannelCount = channelCount;
            LineRate = 26.5625;
            InputFrequency = LineRate * 1000 / 8;
            SamplingFrequency = InputFrequency;
            PatternLength = 127;
            SignalCoding = SignalCodingEnum.NRZ;
            samplesPerBit = 32;
            PhaseShifterSteps = 32;
            phaseShifterSlices = 1;
            HardwareAverages = 1;
            CaptureDataLength = PatternLength * samplesPerBit;
            MaxNumberOfSamples = 1048576;
            EnabledChannels = 1;
            TargetBER = 1E-12;
            TargetSER = 1E-5;
            MaxThreshold = -10;
            HasElectrical = true;
            HasOptical = true;
            HasDC = true;
            SelectedWavelength = OToEWavelength.SINGLE_MODE_1310nm;
            TemperatureSensorsNames = new[] { "FPGA", "ADC", "Board" };
            IsOptical = Enumerable.Range(0, channelCount).Select(i => i < channelCount / 2).ToArray();
            AmplitudeValid = Enumerable.Repeat(true, channelCount).ToArray();
            SircValid = Enumerable.Repeat(true, channelCount).ToArray();
            OToETypes = Enumerable.Repeat(OToEType.None, channelCount).ToArray();
            AOP = new double[channelCount];
            DCOffset = new double[channelCount];
            AnalogBandwidth = Enumerable.Repeat(50e9, channelCount).ToArray();
            SIRCReferenceRate = Enumerable.Repeat(LineRate, channelCount).ToArray();
            ACalibrationFactors = Enumerable.Repeat(1.0, channelCount).ToArray();
            BCalibrationFactors = new double[channelCount];
            ACalibrationFactorsAOPG1 = Enumerable.Repeat(1.0, channelCount).ToArray();
            ACalibrationFactorsAOPG2 = Enumerable.Repeat(1.0, channelCount).ToArray();
            ACalibrationFactorsAOPG3 = Enumerable.Repeat(1.0, channelCount).ToArray();
            BCalibrationFactorsAOPG1 = new double[channelCount];
            BCalibrationFactorsAOPG2 = new double[channelCount];
            BCalibrationFactorsAOPG3 = new double[channelCount];
            ACalibrationFactorsAMPG1 = Enumerable.Repeat(1.0, channelCount).ToArray();
            ACalibrationFactorsAMPG2 = Enumerable.Repeat(1.0, channelCount).ToArray();
            ACalibrationFactorsAMPG3 = Enumerable.Repeat(1.0, channelCount).ToArray();
            BCalibrationFactorsAMPG1 = Enumerable.Repeat(0.1, channelCount).ToArray();
            BCalibrationFactorsAMPG2 = Enumerable.Repeat(0.1, channelCount).ToArray();
            BCalibrationFactorsAMPG3 = Enumerable.Repeat(0.1, channelCount).ToArray();
            SIRCFilterGain = Enumerable.Range(0, 3 * channelCount).Select(i => new double[] { 1 }).ToArray();
            SIRCFilterElectrical = Enumerable.Range(0, channelCount).Select(i => new double[] { 1 }).ToArray();
            DCAFilter = Enumerable.Range(0, channelCount).Select(i => new double[] { 1 }).ToArray();
            AOPLevel = Enumerable.Range(0, channelCount).Select(i => new ChannelSetting<bool>()).ToArray();
            ForcedAOPLevel = Enumerable.Range(0, channelCount).Select(i => new ForcedLevel()).ToArray();
            GainControl1 = Enumerable.Range(0, channelCount).Select(i => new ChannelSetting<double>()).ToArray();
            GainControl2 = Enumerable.Range(0, channelCount).Select(i => new ChannelSetting<double>()).ToArray();
            GainControl3 = Enumerable.Range(0, channelCount).Select(i => new ChannelSetting<double>()).ToArray();
            vrmsGains = Enumerable.Range(0, 3).Select(i => Enumerable.Repeat(1.0, channelCount).ToArray()).ToArray();
            OToEReceiverInfo receiver = new OToEReceiverInfo { DefaultWavelength = SelectedWavelength };
            receiver.Gains[OToEWavelength.MULTI_MODE_850nm] = new double[3];
            receiver.Gains[OToEWavelength.SINGLE_MODE_1310nm] = new double[3];
            OToEGainsDictionary[OToEType.None] = receiver;
        }

        public int ChannelCount { get; }
        public MeasurementConfiguration MeasConfiguration { get; } = new MeasurementConfiguration();
        public Dictionary<OToEType, OToEReceiverInfo> OToEGainsDictionary { get; } = new Dictionary<OToEType, OToEReceiverInfo>();
        public string HardwareRevision { get; set; } = "";
        public string FirmwareRevision { get; set; } = "";
        public string FPGAFirmwareRevision { get; set; } = "";
        public string[] TemperatureSensorsNames { get; set; }
        public SParamSetup SparamSetup { get; set; }

        // The divider is the line rate (Gb/s) over the input frequency (MHz): 26.5625 at 3320.3125 gives 8.
        public double LineRate
        {
            get => Get<double>();
            set
            {
                Set(value);
                InputFrequencyDiv = value * 1000 / InputFrequency;
            }
        }

        public double InputFrequency
        {
            get => Get<double>();
            set
            {
                Set(value);
                InputFrequencyDiv = LineRate * 1000 / value;
            }
        }

        public double InputFrequencyDiv { get => Get<double>(); set => Set(value); }
        public double SamplingFrequency { get => Get<double>(); set => Set(value); }
        public double AdcRate { get => Get<double>(); set => Set(value); }
        public double SignalRate { get => Get<double>(); set => Set(value); }
        public double BitTime => 1 / (LineRate * 1E9);
        public int PatternLength { get => Get<int>(); set => Set(value); }
        public bool IsSSPRQ { get => Get<bool>(); set => Set(value); }
        public bool IsPNQDoubled { get => Get<bool>(); set => Set(value); }
        public SignalCodingEnum SignalCoding { get => Get<SignalCodingEnum>(); set => Set(value); }
        public bool? GrayCoded { get => Get<bool?>(); set => Set(value); }
        public Enum View_Mode { get => Get<Enum>(); set => Set(value); }
        public int samplesPerBit { get => Get<int>(); set => Set(value); }
        public int PhaseShifterSteps { get => Get<int>(); set => Set(value); }
        public int phaseShifterSlices { get => Get<int>(); set => Set(value); }
        public bool UsePhaseShifter { get => Get<bool>(); set => Set(value); }
        public bool Accumulate { get => Get<bool>(); set => Set(value); }
        public int HardwareAverages { get => Get<int>(); set => Set(value); }
        public int CaptureDataLength { get => Get<int>(); set => Set(value); }
        public int MaxNumberOfSamples { get => Get<int>(); set => Set(value); }
        public bool PTBEnabled { get => Get<bool>(); set => Set(value); }
        public double PTBFrequency { get => Get<double>(); set => Set(value); }
        public bool HasPTB { get => Get<bool>(); set => Set(value); }
        public bool HasDC { get => Get<bool>(); set => Set(value); }
        public bool HasOptical { get => Get<bool>(); set => Set(value); }
        public bool HasElectrical { get => Get<bool>(); set => Set(value); }
        public bool HasBroadbandOToE { get => Get<bool>(); set => Set(value); }
        public bool IsCDREnabled { get => Get<bool>(); set => Set(value); }
        public bool IsSimulating { get => Get<bool>(); set => Set(value); }
        public bool IsDataArranged { get => Get<bool>(); set => Set(value); }
        public double TargetBER { get => Get<double>(); set => Set(value); }
        public double TargetSER { get => Get<double>(); set => Set(value); }
        public bool isFFE { get => Get<bool>(); set => Set(value); }
        public int DeviceID { get => Get<int>(); set => Set(value); }
        public int DefaultChannel { get => Get<int>(); set => Set(value); }
        public ushort EnabledChannels { get => Get<ushort>(); set => Set(value); }
        public bool[] ActiveChannels => Enumerable.Range(0, ChannelCount).Select(i => (EnabledChannels >> i & 1) == 1).ToArray();
        public Gain_Level_Enum GainLevel { get => Get<Gain_Level_Enum>(); set => Set(value); }
        public int Gain_thresholdCounter { get => Get<int>(); set => Set(value); }
        public double MaxThreshold { get => Get<double>(); set => Set(value); }
        public bool AOPManual { get => Get<bool>(); set => Set(value); }
        public double AOPOffsetCorrection { get => Get<double>(); set => Set(value); }
        public OToEWavelength SelectedWavelength { get => Get<OToEWavelength>(); set => Set(value); }
        public bool IsS21SmoothingEnabled { get => Get<bool>(); set => Set(value); }
        public bool IsS21SmoothingEnabledMHz { get => Get<bool>(); set => Set(value); }
        public double S21SmoothingValue { get => Get<double>(); set => Set(value); }
        public double S21SmoothingValueMHz { get => Get<double>(); set => Set(value); }

        public bool[] IsOptical { get => Get<bool[]>(); set => Set(value); }
        public bool[] AmplitudeValid { get => Get<bool[]>(); set => Set(value); }
        public bool[] SircValid { get => Get<bool[]>(); set => Set(value); }
        public OToEType[] OToETypes { get => Get<OToEType[]>(); set => Set(value); }
        public double[] AOP { get => Get<double[]>(); set => Set(value); }
        public double[] DCOffset { get => Get<double[]>(); set => Set(value); }
        public double[] AnalogBandwidth { get => Get<double[]>(); set => Set(value); }
        public double[] SIRCReferenceRate { get => Get<double[]>(); set => Set(value); }
        public double[] ACalibrationFactors { get => Get<double[]>(); set => Set(value); }
        public double[] BCalibrationFactors { get => Get<double[]>(); set => Set(value); }
        public double[] ACalibrationFactorsAOPG1 { get => Get<double[]>(); set => Set(value); }
        public double[] ACalibrationFactorsAOPG2 { get => Get<double[]>(); set => Set(value); }
        public double[] ACalibrationFactorsAOPG3 { get => Get<double[]>(); set => Set(value); }
        public double[] BCalibrationFactorsAOPG1 { get => Get<double[]>(); set => Set(value); }
        public double[] BCalibrationFactorsAOPG2 { get => Get<double[]>(); set => Set(value); }
        public double[] BCalibrationFactorsAOPG3 { get => Get<double[]>(); set => Set(value); }
        public double[] ACalibrationFactorsAMPG1 { get => Get<double[]>(); set => Set(value); }
        public double[] ACalibrationFactorsAMPG2 { get => Get<double[]>(); set => Set(value); }
        public double[] ACalibrationFactorsAMPG3 { get => Get<double[]>(); set => Set(value); }
        public double[] BCalibrationFactorsAMPG1 { get => Get<double[]>(); set => Set(value); }
        public double[] BCalibrationFactorsAMPG2 { get => Get<double[]>(); set => Set(value); }
        public double[] BCalibrationFactorsAMPG3 { get => Get<double[]>(); set => Set(value); }
        public double[][] SIRCFilterGain { get => Get<double[][]>(); set => Set(value); }
        public double[][] SIRCFilterElectrical { get => Get<double[][]>(); set => Set(value); }
        public double[][] DCAFilter { get => Get<double[][]>(); set => Set(value); }
        public ChannelSetting<bool>[] AOPLevel { get => Get<ChannelSetting<bool>[]>(); set => Set(value); }
        public ForcedLevel[] ForcedAOPLevel { get => Get<ForcedLevel[]>(); set => Set(value); }
        public ChannelSetting<double>[] GainControl1 { get => Get<ChannelSetting<double>[]>(); set => Set(value); }
        public ChannelSetting<double>[] GainControl2 { get => Get<ChannelSetting<double>[]>(); set => Set(value); }
        public ChannelSetting<double>[] GainControl3 { get => Get<ChannelSetting<double>[]>(); set => Set(value); }

        // Indexed accessors in the form the SDK exposes them to C#.
        public double get_ACalibrationFactorsAOPG1(int i) => ACalibrationFactorsAOPG1[i];
        public double get_ACalibrationFactorsAOPG2(int i) => ACalibrationFactorsAOPG2[i];
        public double get_ACalibrationFactorsAOPG3(int i) => ACalibrationFactorsAOPG3[i];
        public double get_BCalibrationFactorsAOPG1(int i) => BCalibrationFactorsAOPG1[i];
        public double get_BCalibrationFactorsAOPG2(int i) => BCalibrationFactorsAOPG2[i];
        public double get_BCalibrationFactorsAOPG3(int i) => BCalibrationFactorsAOPG3[i];
        public double get_ACalibrationFactorsAMPG1(int i) => ACalibrationFactorsAMPG1[i];
        public double get_ACalibrationFactorsAMPG2(int i) => ACalibrationFactorsAMPG2[i];
        public double get_ACalibrationFactorsAMPG3(int i) => ACalibrationFactorsAMPG3[i];
        public double get_BCalibrationFactorsAMPG1(int i) => BCalibrationFactorsAMPG1[i];
        public double get_BCalibrationFactorsAMPG2(int i) => BCalibrationFactorsAMPG2[i];
        public double get_BCalibrationFactorsAMPG3(int i) => BCalibrationFactorsAMPG3[i];
        public void set_ACalibrationFactorsAOPG1(int i, double value) => ACalibrationFactorsAOPG1[i] = value;
        public void set_ACalibrationFactorsAOPG2(int i, double value) => ACalibrationFactorsAOPG2[i] = value;
        public void set_ACalibrationFactorsAOPG3(int i, double value) => ACalibrationFactorsAOPG3[i] = value;
        public void set_BCalibrationFactorsAOPG1(int i, double value) => BCalibrationFactorsAOPG1[i] = value;
        public void set_BCalibrationFactorsAOPG2(int i, double value) => BCalibrationFactorsAOPG2[i] = value;
        public void set_BCalibrationFactorsAOPG3(int i, double value) => BCalibrationFactorsAOPG3[i] = value;
        public void set_ACalibrationFactorsAMPG1(int i, double value) => ACalibrationFactorsAMPG1[i] = value;
        public void set_ACalibrationFactorsAMPG2(int i, double value) => ACalibrationFactorsAMPG2[i] = value;
        public void set_ACalibrationFactorsAMPG3(int i, double value) => ACalibrationFactorsAMPG3[i] = value;
        public void set_BCalibrationFactorsAMPG1(int i, double value) => BCalibrationFactorsAMPG1[i] = value;
        public void set_BCalibrationFactorsAMPG2(int i, double value) => BCalibrationFactorsAMPG2[i] = value;
        public void set_BCalibrationFactorsAMPG3(int i, double value) => BCalibrationFactorsAMPG3[i] = value;

        public void SetVrmsGain1(int channel, double value) => vrmsGains[0][channel] = value;
        public void SetVrmsGain2(int channel, double value) => vrmsGains[1][channel] = value;
        public void SetVrmsGain3(int channel, double value) => vrmsGains[2][channel] = value;
        internal double GetVrmsGain(int level, int channel) => vrmsGains[level][channel];
        public double GetCurrentVrmsGain(int channel) => vrmsGains[(int)GainLevel][channel];

        // De-embedding is not rebuilt: S21 is the signal's spectrum up to Nyquist, keyed in Hz, relative to the spectrum of
        // the S-parameter setup's reference capture when it has as many samples and the bin is not zero, else to the signal's
        // largest bin. Smoothing averages each bin with its neighbours over a window of a percentage of the bins or of MHz.
        public void CalculateSParam(SignalData signal, ref string message)
        {
            double[] x = signal.xPattern;
            Complex[] spectrum = Spectrum(signal.yValues);
            double[] reference = SparamSetup?.referenceCircuit.sParamDataSource.PatternPointsY;
            Complex[] divisors = reference?.Length == signal.yValues.Length ? Spectrum(reference) : null;
            double largest = spectrum.Max(c => c.Magnitude);
            double binWidth = (x.Length - 1) / ((x[x.Length - 1] - x[0]) * spectrum.Length);
            Complex[] s21 = Enumerable.Range(0, spectrum.Length / 2 + 1)
                .Select(k => spectrum[k] / (divisors != null && divisors[k] != Complex.Zero ? divisors[k] : largest)).ToArray();
            double window = IsS21SmoothingEnabled ? s21.Length * S21SmoothingValue / 100 : IsS21SmoothingEnabledMHz ? S21SmoothingValueMHz * 1e6 / binWidth : 0;
            int half = (int)(window / 2);
            signal.s21Data = Enumerable.Range(0, s21.Length).ToDictionary(k => k * binWidth, k =>
            {
                int from = Math.Max(0, k - half), to = Math.Min(s21.Length - 1, k + half);
                return s21.Skip(from).Take(to - from + 1).Aggregate(Complex.Zero, (sum, c) => sum + c) / (to - from + 1);
            });
            signal.ShouldCalculateSParam = false;
        }

        // The discrete Fourier transform of the samples zero-padded to a power of two, split into even and odd halves.
        private static Complex[] Spectrum(double[] samples)
        {
            int length = 1;
            while (length < samples.Length)
            {
                length *= 2;
            }
            return Dft(samples.Select(v => new Complex(v, 0)).Concat(Enumerable.Repeat(Complex.Zero, length - samples.Length)).ToArray());
        }

        private static Complex[] Dft(Complex[] values)
        {
            int half = values.Length / 2;
            if (half == 0)
            {
                return values;
            }
            Complex[] even = Dft(values.Where((v, i) => i % 2 == 0).ToArray());
            Complex[] odd = Dft(values.Where((v, i) => i % 2 == 1).ToArray());
            Complex[] result = new Complex[values.Length];
            for (int k = 0; k < half; k++)
            {
                Complex turned = Complex.FromPolarCoordinates(1, -Math.PI * k / half) * odd[k];
                result[k] = even[k] + turned;
                result[k + half] = even[k] - turned;
            }
            return result;
        }
    }
}
