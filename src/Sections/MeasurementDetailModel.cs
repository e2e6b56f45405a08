/*
 * Row model for one measurement shown in the UI. It carries the measurement's name, signal,
 * current value, statistics, colours and a removal flag. Most setters raise PropertyChanged so
 * that bound views refresh. Each instance gets a fresh GUID string when it is constructed, and
 * only the class itself can change that string afterwards.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace DSOGen3.Sections
{
    public class MeasurementDetailModel : INotifyPropertyChanged
    {
        #region Private Variables
        string _name;
        string _signalName;
        string _Id;
        string guidID_ = "00000000-0000-0000-0000-000000000000";

        double _value;
        double _min;
        double _max;
        /// <summary>
        /// Unlike Min and Max, the standard deviation and average are held as text, so callers
        /// format them before assigning.
        /// </summary>
        string _standardDeviation;
        string _average;

        string _valueName;
        bool _isRemoved;

        Modes _selectedMode;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as string literals, so renaming a property means updating its
        /// literal too, or bindings will stop refreshing.
        /// </summary>
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        MeasurementItemUI _measurementEnum;
        MeasurementItemType _measurementValueEnum;

        private System.Windows.Media.SolidColorBrush _color;
        private System.Windows.Media.SolidColorBrush _backColor;
        private List<System.Windows.Point> _points;
        /// <summary>
        /// The outer keys are dictionaries, which compare by reference, so a lookup succeeds only
        /// with the same key instance that was used to add the entry.
        /// </summary>
        private Dictionary<Dictionary<MeasurementItemType, MeasurementItemUI>, List<MeasurementGraphicItem>> _graphics;

        #endregion
        public MeasurementDetailModel(string name, string SignalName, string valueName, double value, System.Windows.Media.SolidColorBrush color)
        {
            // A new GUID string per instance gives each row an identity that does not depend on
            // its name or value.
            this.GuidID = Guid.NewGuid().ToString();
            this.MeasurementName = name;
            this.Value = value;
            this.ValueName = valueName;
            this.SignalName = SignalName;
            this.ID = ID;
            // The brush reference is stored as passed, not copied.
            this.Color = color;
            this.IsRemoved = false;
        }
        public MeasurementDetailModel()
        {
            this.GuidID = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// FontSize and SelectedMode raise no change notification, so bindings to them will not see
        /// changes made after the binding first reads them.
        /// </summary>
        public double FontSize { get => fontSize; set => fontSize = value; }
        public Modes SelectedMode { get => _selectedMode; set => _selectedMode = value; }
        /// <summary>
        /// The private setter means only the constructors set this value.
        /// </summary>
        public string GuidID { get => guidID_; private set => guidID_ = value; }
        public MeasurementItemUI MeasurementEnum { get => _measurementEnum; set { _measurementEnum = value; OnPropertyChanged("MeasurementEnum"); } }
        public MeasurementItemType MeasurementValueEnum { get => _measurementValueEnum; set { _measurementValueEnum = value; OnPropertyChanged("MeasurementValueEnum"); } }
        public string MeasurementName { get => _name; set { _name = value; OnPropertyChanged("MeasurementName"); } }

        public string ValueName { get => _valueName; set { _valueName = value; OnPropertyChanged("ValueName"); } }
        public double Value { get => _value; set { _value = value; OnPropertyChanged("Value"); } }
        public double Min { get => _min; set { _min = value; OnPropertyChanged("Min"); } }
        public double Max { get => _max; set { _max = value; OnPropertyChanged("Max"); } }
        public string StandardDeviation { get => _standardDeviation; set { _standardDeviation = value; OnPropertyChanged("StandardDeviation"); } }
        public string Average { get => _average; set { _average = value; OnPropertyChanged("Average"); } }
        public string SignalName { get => _signalName; set { _signalName = value; OnPropertyChanged("SignalName"); } }
        public string ID { get => _Id; set { _Id = value; OnPropertyChanged("ID"); } }
        public SolidColorBrush Color { get => _color; set { _color = value; OnPropertyChanged("Color"); } }
        public SolidColorBrush BackColor { get => _backColor; set { _backColor = value; OnPropertyChanged("BackColor"); } }
        public Dictionary<Dictionary<MeasurementItemType, MeasurementItemUI>, List<MeasurementGraphicItem>> Graphics
        {
            get { return _graphics; }
            set { _graphics = value; OnPropertyChanged("Graphics"); }
        }
       
        public bool IsRemoved { get => _isRemoved; set { _isRemoved = value; OnPropertyChanged("IsRemoved"); } }

        private double fontSize;
    }
}
