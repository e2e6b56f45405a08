// Stand-in for the oscilloscope SDK's simulation file content (data.xml inside an .xdsim archive).
using System.Collections.Generic;
using System.Xml.Serialization;
using Fenlato.DSO.DotNet.SystemFramework;

namespace Fenlato.DSO.DotNet
{
    public class Sample
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    [XmlRoot(ElementName = "DSOSimulationData")]
    public class SimulationData
    {
        public double ACalibrationFactor { get; set; }
        public double BCalibrationFactor { get; set; }
        public double ACalibrationFactorAOP { get; set; }
        public double BCalibrationFactorAOP { get; set; }
        public double ACalibrationFactorAmp { get; set; }
        public double BCalibrationFactorAmp { get; set; }
        public double VRMS { get; set; }
        public double AOP { get; set; }
        public double LineRate { get; set; }
        public double InputFrequency { get; set; }
        public double SamplingFrequency { get; set; }
        public int PatternLength { get; set; }
        public int SamplesPerBit { get; set; }
        public int WaveformCount { get; set; }
        public bool isSSPRQ { get; set; }
        public bool isPNQDoubled { get; set; }
        public uint BoardId { get; set; }
        public SignalCodingEnum SignalCoding { get; set; } = SignalCodingEnum.NRZ;
        public bool UsePhaseShifter { get; set; }
        public bool IsOptical { get; set; }
        public Gain_Level_Enum TiaGain { get; set; }
        public double AnalogBandwidth { get; set; }
        public string HardwareRevision { get; set; }
        public string FirmwareRevision { get; set; }
        public string FPGAFirmwareRevision { get; set; }
        public double SircReferenceRate { get; set; }
        public List<double> SircImpulse { get; set; } = new List<double>();
        public List<double> DcaImpulse { get; set; } = new List<double>();
        public List<Sample> Samples { get; set; } = new List<Sample>();
    }
}
