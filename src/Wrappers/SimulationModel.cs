/*
 * XML-serializable simulation data stored under a DSOSimulationData root element, made up of
 * calibration factors, rates, thresholds and other settings as doubles, the signal coding as text,
 * and a list of X/Y samples. Five values are nullable, so an element missing from the XML leaves
 * them null after deserialization. CheckForError reports the first of these that is missing.
 * Non-nullable values instead fall back to 0 when absent and are never checked.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace DSOGen3.Wrappers
{
    [Serializable()]
    [XmlRoot(ElementName = "DSOSimulationData")]
    public class SimulationModel
    {
        /// <summary>
        /// Each member except NoError names one of the nullable fields, listed in the same order
        /// that CheckForError tests them.
        /// </summary>
        public enum ErrorType
        {
            ACalibrationFactor,
            BCalibrationFactor,
            LineRate,
            SamplingFrequency,
            PatternLength,
            NoError
        }

        /// <summary>
        /// The nullable fields hold the five required values; null means the element was absent or
        /// never set.
        /// </summary>
        private double? _ACalibrationFactor;
        private double? _BCalibrationFactor;
        /// <summary>
        /// These non-nullable values default to 0 when their elements are missing, and that cannot
        /// be told apart from an explicit 0.
        /// </summary>
        private double _AOPHighACalibrationFactor;
        private double _AOPHighBCalibrationFactor;
        private double _AOPLowACalibrationFactor;
        private double _AOPLowBCalibrationFactor;
        private double _CalibrationVersion;
        private double _SerialNumber;
        private double _ShiftingFactor;
        private double? _LineRate;
        private double _InputFrequency;
        private double? _SamplingFrequency;
        private double _ReferenceClock;
        private double _NumberOfPacket;
        private double? _PatternLength;
        private double _WanderFrequency;
        private double _NRZThresholdsHigh;
        private double _NRZThresholdsLow;
        private double _BypassModeControl;
        private double _CalibrationTime;
        private double _Differential;
        private double _Correction;
        /// <summary>
        /// The signal coding is kept as free text rather than an enum, so any string in the XML is
        /// accepted.
        /// </summary>
        private string _signalCoding;
        /// <summary>
        /// The sample list stays null until it is assigned or deserialized.
        /// </summary>
        private List<Sample> _samples;


        /// <summary>
        /// Each property maps to an XML element of the same name, and the getters and setters pass
        /// values straight through to their fields.
        /// </summary>
        [XmlElement(ElementName = "ACalibrationFactor")]
        public double? ACalibrationFactor
        {
            get => _ACalibrationFactor;
            set => _ACalibrationFactor = value;
        }

        [XmlElement(ElementName = "BCalibrationFactor")]
        public double? BCalibrationFactor
        {
            get => _BCalibrationFactor;
            set => _BCalibrationFactor = value;
        }

        [XmlElement(ElementName = "AOPHighACalibrationFactor")]
        public double AOPHighACalibrationFactor
        {
            get => _AOPHighACalibrationFactor;
            set => _AOPHighACalibrationFactor = value;
        }

        [XmlElement(ElementName = "AOPHighBCalibrationFactor")]
        public double AOPHighBCalibrationFactor
        {
            get => _AOPHighBCalibrationFactor;
            set => _AOPHighBCalibrationFactor = value;
        }

        [XmlElement(ElementName = "AOPLowACalibrationFactor")]
        public double AOPLowACalibrationFactor
        {
            get => _AOPLowACalibrationFactor;
            set => _AOPLowACalibrationFactor = value;
        }

        [XmlElement(ElementName = "AOPLowBCalibrationFactor")]
        public double AOPLowBCalibrationFactor
        {
            get => _AOPLowBCalibrationFactor;
            set => _AOPLowBCalibrationFactor = value;
        }

        [XmlElement(ElementName = "CalibrationVersion")]
        public double CalibrationVersion
        {
            get => _CalibrationVersion;
            set => _CalibrationVersion = value;
        }

        [XmlElement(ElementName = "SerialNumber")]
        public double SerialNumber
        {
            get => _SerialNumber;
            set => _SerialNumber = value;
        }

        [XmlElement(ElementName = "ShiftingFactor")]
        public double ShiftingFactor
        {
            get => _ShiftingFactor;
            set => _ShiftingFactor = value;
        }

        [XmlElement(ElementName = "LineRate")]
        public double? LineRate
        {
            get => _LineRate;
            set => _LineRate = value;
        }

        [XmlElement(ElementName = "InputFrequency")]
        public double InputFrequency
        {
            get => _InputFrequency;
            set => _InputFrequency = value;
        }

        [XmlElement(ElementName = "SamplingFrequency")]
        public double? SamplingFrequency
        {
            get => _SamplingFrequency;
            set => _SamplingFrequency = value;
        }

        [XmlElement(ElementName = "ReferenceClock")]
        public double ReferenceClock
        {
            get => _ReferenceClock;
            set => _ReferenceClock = value;
        }

        [XmlElement(ElementName = "NumberOfPacket")]
        public double NumberOfPacket
        {
            get => _NumberOfPacket;
            set => _NumberOfPacket = value;
        }

        [XmlElement(ElementName = "PatternLength")]
        public double? PatternLength
        {
            get => _PatternLength;
            set => _PatternLength = value;
        }

        [XmlElement(ElementName = "WanderFrequency")]
        public double WanderFrequency
        {
            get => _WanderFrequency;
            set => _WanderFrequency = value;
        }

        [XmlElement(ElementName = "NRZThresholdsHigh")]
        public double NRZThresholdsHigh
        {
            get => _NRZThresholdsHigh;
            set => _NRZThresholdsHigh = value;
        }

        [XmlElement(ElementName = "NRZThresholdsLow")]
        public double NRZThresholdsLow
        {
            get => _NRZThresholdsLow;
            set => _NRZThresholdsLow = value;
        }

        [XmlElement(ElementName = "BypassModeControl")]
        public double BypassModeControl
        {
            get => _BypassModeControl;
            set => _BypassModeControl = value;
        }

        [XmlElement(ElementName = "CalibrationTime")]
        public double CalibrationTime
        {
            get => _CalibrationTime;
            set => _CalibrationTime = value;
        }

        [XmlElement(ElementName = "Differential")]
        public double Differential
        {
            get => _Differential;
            set => _Differential = value;
        }

        [XmlElement(ElementName = "Correction")]
        public double Correction
        {
            get => _Correction;
            set => _Correction = value;
        }

        [XmlElement(ElementName = "SignalCoding")]
        public string SignalCoding
        {
            get => _signalCoding;
            set => _signalCoding = value;
        }

        /// <summary>
        /// Samples serialize as a Samples element wrapping one Sample element per point.
        /// </summary>
        [XmlArray("Samples")]
        [XmlArrayItem("Sample")]
        public List<Sample> Samples
        {
            get => _samples;
            set => _samples = value;
        }

        /// <summary>
        /// The checks run in a fixed order and return on the first null. Example: with LineRate and
        /// PatternLength both null, the result is LineRate. The result is NoError only when all
        /// five values are present, whatever the samples or other fields hold.
        /// </summary>
        public ErrorType CheckForError()
        {
            if (ACalibrationFactor == null)
                return ErrorType.ACalibrationFactor;
            if (BCalibrationFactor == null)
                return ErrorType.BCalibrationFactor;
            if (LineRate == null)
                return ErrorType.LineRate;
            if (SamplingFrequency == null)
                return ErrorType.SamplingFrequency;
            if (PatternLength == null)
                return ErrorType.PatternLength;

            return ErrorType.NoError;
        }
    }

    /// <summary>
    /// One data point of the simulated signal.
    /// </summary>
    [Serializable()]
    public class Sample
    {
        /// <summary>
        /// X and Y are written as child elements, not attributes.
        /// </summary>
        [XmlElement("X")]
        public double X { get; set; }

        [XmlElement("Y")]
        public double Y { get; set; }
    }
}
