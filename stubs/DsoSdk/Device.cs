// Stand-in for the oscilloscope SDK's device: no network and no hardware; a simulation file supplies the samples.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Serialization;
using Fenlato.DSO.DotNet.SystemFramework;

namespace Fenlato.DSO.DotNet
{
    public class Device : Bindable, IDisposable
    {
        private const int Channels = 4;
        private readonly string simulationFilePath;

        public Device(string ip, int port, Dispatcher dispatcher)
        {
            IpAddress = ip;
            Port = port;
            ConfigurationData = new DeviceConfiguration(Channels);
            ConfigurationManager = new ConfigurationManager(ConfigurationData);
            DisplayConfig = new DisplayConfig(ConfigurationData);
            ProcessingEngine = new ProcessingEngine(this);
        }

        public Device(string simulationFilePath, Dispatcher dispatcher) : this(simulationFilePath)
        {
        }

        public Device(string simulationFileName) : this(simulationFileName, 0, null)
        {
            simulationFilePath = simulationFileName;
        }

        public event Action<bool> OnConnectionStatusChanged;

        public string IpAddress { get; set; }
        public int Port { get; set; }
        public DeviceConfiguration ConfigurationData { get; }
        public ConfigurationManager ConfigurationManager { get; }
        public DisplayConfig DisplayConfig { get; }
        public ProcessingEngine ProcessingEngine { get; }
        public Signal CapturedSignal { get; set; }
        internal SimulationData SimulationData { get; private set; }
        public bool IsConnected { get => Get<bool>(); private set => Set(value); }

        public void Connect()
        {
            if (simulationFilePath != null)
            {
                try
                {
                    SimulationData = Load(simulationFilePath);
                }
                catch (Exception ex)
                {
                    throw new FileNotLoadedException("Could not load the simulation file " + simulationFilePath + ": " + ex.Message);
                }
                ConfigurationData.LineRate = SimulationData.LineRate;
                ConfigurationData.PatternLength = SimulationData.PatternLength;
                ConfigurationData.SignalCoding = SimulationData.SignalCoding;
            }
            IsConnected = true;
            OnConnectionStatusChanged?.Invoke(true);
        }

        public void Disconnect()
        {
            IsConnected = false;
            OnConnectionStatusChanged?.Invoke(false);
        }

        // Sends the configuration to the hardware; the stand-in has none, so what is set is what is used.
        public void Configure()
        {
        }

        public void Dispose()
        {
            if (IsConnected)
            {
                Disconnect();
            }
        }

        private static SimulationData Load(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SimulationData));
            if (!Path.GetExtension(path).Equals(".xdsim", StringComparison.OrdinalIgnoreCase))
            {
                using (Stream stream = File.OpenRead(path))
                {
                    return (SimulationData)serializer.Deserialize(stream);
                }
            }
            using (ZipArchive archive = ZipFile.OpenRead(path))
            using (Stream stream = archive.GetEntry("data.xml").Open())
            {
                return (SimulationData)serializer.Deserialize(stream);
            }
        }
    }
}

namespace Fenlato.DSO.DotNet.SystemFramework
{
    public class ChannelInfo
    {
        private readonly DeviceConfiguration config;

        internal ChannelInfo(DeviceConfiguration config, int index)
        {
            this.config = config;
            ActualIndex = index;
        }

        public int ActualIndex { get; }
        public int DisplayIndex => ActualIndex + 1;
        public bool Enabled => (config.EnabledChannels >> ActualIndex & 1) == 1;
    }

    public class DisplayConfig : Bindable
    {
        internal DisplayConfig(DeviceConfiguration config)
        {
            ChannelsInfo = Enumerable.Range(0, config.ChannelCount).Select(i => new ChannelInfo(config, i)).ToList();
        }

        public List<ChannelInfo> ChannelsInfo { get; }
        public FeatureSupportType ChannelSelector { get => Get(FeatureSupportType.MANDATORY); set => Set(value); }
        public FeatureSupportType DisplayEvenPatterns { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType Pam4 { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType ProbeForAOP { get => Get(FeatureSupportType.Present); set => Set(value); }
        public FeatureSupportType ProbeForTemperature { get => Get(FeatureSupportType.ProbeRequest); set => Set(value); }
        public FeatureSupportType ProbeForNumberOfSessions { get => Get(FeatureSupportType.Present); set => Set(value); }
        public FeatureSupportType AccumulatedWaveForms { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType AdcRate { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType HardwareAveraging { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType InputFrequency { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType LineRate { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType NumberOfSamples { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType PTB { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType Pattern { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType SIRC { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType SamplesPerSymbol { get => Get(FeatureSupportType.Supported); set => Set(value); }
        public FeatureSupportType SignalRate { get => Get(FeatureSupportType.Supported); set => Set(value); }
    }

    // Reads and writes the device's registers; without hardware the values come from the configuration.
    public class ConfigurationManager
    {
        private readonly DeviceConfiguration config;
        private readonly int[] resolution;
        private readonly double[][] sircGains;
        private readonly double[][] dcaFilters;

        // The filters stored on the device are the configuration's defaults; changing the wavelength rewrites the configuration's arrays, not these.
        internal ConfigurationManager(DeviceConfiguration config)
        {
            this.config = config;
            resolution = new int[config.ChannelCount];
            sircGains = config.SIRCFilterGain;
            dcaFilters = config.DCAFilter;
        }

        public int GetNumberOfSessions() => 1;
        public byte[] GetAllTemperature() => new byte[Math.Max(1, config.TemperatureSensorsNames.Length)];
        public ushort GetCdrTemperature() => 0;
        public byte GetCdrRxLock() => 0;
        public int GetCdrSNR(int channel) => 0;
        public double GetAOP(int channel) => config.AOP[channel];
        public int GetResolutionSel(int channel) => resolution[channel];
        public void SetResolutionSel(int channel, bool high) => resolution[channel] = high ? 1 : 0;
        public void SetUseCDRClock(bool use) => config.IsCDREnabled = use;

        public void ResetDcChip()
        {
        }

        public void GetOMATargetToOMALight()
        {
        }

        public double[][] GetSIRCGain(int channel, OToEWavelength wavelength) => sircGains.Skip(3 * channel).Take(3).ToArray();
        public double[] GetDCA(int channel, OToEWavelength wavelength) => dcaFilters[channel];
        public double GetACalibrationFactorAOPG1(int channel, OToEWavelength wavelength) => config.ACalibrationFactorsAOPG1[channel];
        public double GetACalibrationFactorAOPG2(int channel, OToEWavelength wavelength) => config.ACalibrationFactorsAOPG2[channel];
        public double GetACalibrationFactorAOPG3(int channel, OToEWavelength wavelength) => config.ACalibrationFactorsAOPG3[channel];
        public double GetBCalibrationFactorAOPG1(int channel, OToEWavelength wavelength) => config.BCalibrationFactorsAOPG1[channel];
        public double GetBCalibrationFactorAOPG2(int channel, OToEWavelength wavelength) => config.BCalibrationFactorsAOPG2[channel];
        public double GetBCalibrationFactorAOPG3(int channel, OToEWavelength wavelength) => config.BCalibrationFactorsAOPG3[channel];
        public double GetACalibrationFactorAMPG1(int channel, OToEWavelength wavelength) => config.ACalibrationFactorsAMPG1[channel];
        public double GetACalibrationFactorAMPG2(int channel, OToEWavelength wavelength) => config.ACalibrationFactorsAMPG2[channel];
        public double GetACalibrationFactorAMPG3(int channel, OToEWavelength wavelength) => config.ACalibrationFactorsAMPG3[channel];
        public double GetBCalibrationFactorAMPG1(int channel, OToEWavelength wavelength) => config.BCalibrationFactorsAMPG1[channel];
        public double GetBCalibrationFactorAMPG2(int channel, OToEWavelength wavelength) => config.BCalibrationFactorsAMPG2[channel];
        public double GetBCalibrationFactorAMPG3(int channel, OToEWavelength wavelength) => config.BCalibrationFactorsAMPG3[channel];
        public double GetVrms1(int channel, OToEWavelength wavelength) => config.GetVrmsGain(0, channel);
        public double GetVrms2(int channel, OToEWavelength wavelength) => config.GetVrmsGain(1, channel);
        public double GetVrms3(int channel, OToEWavelength wavelength) => config.GetVrmsGain(2, channel);
    }
}
