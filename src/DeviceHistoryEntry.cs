/*
 * Stores one remembered set of acquisition settings for a device, identified by its IP address. It
 * is XML-serialisable, with each public property written as an attribute of one element. Each
 * setter stores the value and raises PropertyChanged with that property's name, without checking
 * whether the value changed, so bound views update as an entry is edited.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using System.ComponentModel;
using System.Xml.Serialization;

namespace DSOGen3
{
    public class DeviceHistoryEntry : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts empty rather than null, so the attribute is still written for a fresh entry.
        /// </summary>
        private string _ipAddress = "";
        [XmlAttribute]
        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("IpAddress")); } }
        }

        /// <summary>
        /// XmlSerializer writes the enum member name. NRZ remains when the attribute is missing on
        /// load, since only attributes found are assigned.
        /// </summary>
        private SignalCodingEnum _signalCoding = SignalCodingEnum.NRZ;
        [XmlAttribute]
        public SignalCodingEnum SignalCoding
        {
            get { return _signalCoding; }
            set { _signalCoding = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("SignalCoding")); } }
        }

        private double _lineRate = 0;
        [XmlAttribute]
        public double LineRate
        {
            get { return _lineRate; }
            set { _lineRate = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("LineRate")); } }
        }

        /// <summary>
        /// 127 remains when the attribute is absent from the XML.
        /// </summary>
        private int _pattern = 127;
        [XmlAttribute]
        public int Pattern
        {
            get { return _pattern; }
            set { _pattern = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("Pattern")); } }
        }

        private bool _isSSPRQ = false;
        [XmlAttribute]
        public bool IsSSPRQ
        {
            get { return _isSSPRQ; }
            set { _isSSPRQ = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("IsSSPRQ")); } }
        }

        private double _inputFrequency = 0;
        [XmlAttribute]
        public double InputFrequency
        {
            get { return _inputFrequency; }
            set { _inputFrequency = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("InputFrequency")); } }
        }

        /// <summary>
        /// Counts here default to 1 rather than 0.
        /// </summary>
        private int _numberOfWaveforms = 1;
        [XmlAttribute]
        public int NumberOfWaveforms
        {
            get { return _numberOfWaveforms; }
            set { _numberOfWaveforms = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("NumberOfWaveforms")); } }
        }

        private int _samplesPerSymbol = 1;

        [XmlAttribute]
        public int SamplesPerSymbol
        {
            get { return _samplesPerSymbol; }
            set { _samplesPerSymbol = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("SamplesPerSymbol")); } }
        }

        private int _hardwareAverages = 1;
        [XmlAttribute]
        public int HardwareAverages
        {
            get { return _hardwareAverages; }

            set { _hardwareAverages = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("HardwareAverages")); } }
        }

        /// <summary>
        /// PTB values default to false and 0 and are only written as attributes like the rest.
        /// </summary>
        private bool _ptbEnabled;
        [XmlAttribute]
        public bool PTBEnabled
        {
            get { return _ptbEnabled; }

            set { _ptbEnabled = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("PTBEnabled")); } }
        }

        private double _PTBFrequency;
        [XmlAttribute]
        public double PTBFrequency
        {
            get { return _PTBFrequency; }
            set
            {
                _PTBFrequency = value;
                if (PropertyChanged != null)
                { PropertyChanged(this, new PropertyChangedEventArgs("PTBFrequency")); }
            }
        }
    }
}
