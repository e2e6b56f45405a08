/*
 * Declares a WPF user control that shows five numeric readings, and the plain data classes that
 * carry measurement statistics. The control binds its XAML to its own dependency properties.
 * MeasurementItemTypeValue keeps a reading and recomputes Min, Max, Average and StandardDeviation
 * whenever an entry is added to its ValuesHistory. SignalMeasurement groups one such value per
 * MeasurementItemType for one signal, together with its graphics and an update flag.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for GeneralMeasurements.xaml
    /// </summary>
    public partial class GeneralMeasurements : UserControl
    {
        /// <summary>
        /// Each default is written as 0.0 because WPF requires the metadata default to match the
        /// registered type; an int 0 would fail at registration.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(nameof(CurrentValue), typeof(double), typeof(GeneralMeasurements), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(GeneralMeasurements), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(GeneralMeasurements), new PropertyMetadata(0.0));
        public static readonly DependencyProperty AverageProperty = DependencyProperty.Register(nameof(Average), typeof(double), typeof(GeneralMeasurements), new PropertyMetadata(0.0));
        public static readonly DependencyProperty StandardDeviationProperty = DependencyProperty.Register(nameof(StandardDeviation), typeof(double), typeof(GeneralMeasurements), new PropertyMetadata(0.0));

        /// <summary>
        /// Bindings in XAML read and write the dependency property directly, not through these
        /// wrappers, so logic added to these setters would not run for bound updates.
        /// </summary>
        public double CurrentValue { get { return (double)GetValue(CurrentValueProperty); } set {  SetValue(CurrentValueProperty, value); } }
        public double Minimum { get { return (double)GetValue(MinimumProperty); } set {  SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set {  SetValue(MaximumProperty, value); } }
        public double Average { get { return (double)GetValue(AverageProperty); } set {  SetValue(AverageProperty, value); } }
        public double StandardDeviation { get { return (double)GetValue(StandardDeviationProperty); } set { SetValue(StandardDeviationProperty, value); } }

        public GeneralMeasurements()
        {
            InitializeComponent();
            // Bindings in this control's XAML with no explicit source resolve against the control
            // itself. This also replaces any DataContext the control would otherwise inherit from
            // its parent.
            DataContext = this;
            // These give each property a local value equal to its registered default.
            CurrentValue = 0;
            Minimum = 0;
            Maximum = 0;
            Average = 0;
            StandardDeviation = 0;
        }
    }

    /// <summary>
    /// Every setter raises PropertyChanged on each assignment, even when the new value equals the
    /// old one.
    /// </summary>
    public class MeasurementItemTypeValue: System.ComponentModel.INotifyPropertyChanged 
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private double _value;
        public double Value { get { return _value; } set { _value = value; OnPropertyChanged( nameof(Value) ); } }

        private double _displayValue;
        public double DisplayValue { get { return _displayValue; } set { _displayValue = value; OnPropertyChanged( nameof(DisplayValue) ); } }


        private double _min;
        public double Min { get { return _min; } set { _min = value; OnPropertyChanged(nameof(Min)); } }

        private double _max;
        public double Max { get { return _max; } set { _max = value;  OnPropertyChanged(nameof(Max)); } }
        private double _standardDeviation;
        public double StandardDeviation { get { return _standardDeviation; } set { _standardDeviation = value; OnPropertyChanged(nameof(StandardDeviation)); } }

        private double _average;
        public double Average { get { return _average; } set { _average = value; OnPropertyChanged(nameof(Average)); } }

        private string _unit;
        public string Unit { get { return _unit; } set { _unit = value; OnPropertyChanged(nameof(Unit)); } }

        private string _displayName;
        public string DisplayName { get { return _displayName; } set { _displayName = value; OnPropertyChanged(nameof(DisplayName)); } }



        /// <summary>
        /// This is a public field rather than a property, so a WPF binding path cannot reach it,
        /// though code can add to it directly.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MeasurementItemTypeValue> ValuesHistory = new System.Collections.ObjectModel.ObservableCollection<MeasurementItemTypeValue>();

        public MeasurementItemTypeValue()
        {
            // Subscribing here is what makes adding entries update this instance's statistics; the
            // copy constructor below does not subscribe.
            ValuesHistory.CollectionChanged += ValuesHistory_CollectionChanged;
        }

        /// <summary>
        /// Copies the seven numeric and name values through the setters, so each assignment also
        /// raises PropertyChanged.
        /// </summary>
        public MeasurementItemTypeValue( MeasurementItemTypeValue copy )
        {
            this.Value = copy.Value;
            this.DisplayName = copy.DisplayName;
            this.DisplayValue = copy.DisplayValue;
            this.Min = copy.Min;
            this.Max = copy.Max;
            this.StandardDeviation = copy.StandardDeviation; 
            this.Average = copy.Average;  
        }

        /// <summary>
        /// Every caller passes nameof(...) explicitly, so the caller-name default is not used here.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Runs on every collection change and folds in only the last entry. With one entry, that
        /// entry's values are taken as they stand and earlier running Min/Max are dropped, and the
        /// average is its DisplayValue, as CalculateAverage uses for more. Standard deviation is -1
        /// in that case, since one reading has no spread.
        /// </summary>
        private void ValuesHistory_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Min and Max fold in the entry's own Min and Max, not its Value. For example, a
            // running Min of 3 followed by an entry whose Min is 1 gives 1.
            this.Min = ValuesHistory.Count == 1 ? ValuesHistory.Last().Min : Math.Min(this.Min, ValuesHistory.Last().Min);
            this.Max = ValuesHistory.Count == 1 ? ValuesHistory.Last().Max : Math.Max(this.Max, ValuesHistory.Last().Max);
            // For two or more entries, the standard deviation is recomputed over the whole history
            // on every change.
            this.StandardDeviation = ValuesHistory.Count == 1 ? -1 : CalculateStandardDeviation();
            this.Average  = ValuesHistory.Count == 1 ? ValuesHistory.Last().DisplayValue : CalculateAverage();
        }

        private double CalculateAverage()
        {
            // This is the arithmetic mean of DisplayValue rather than Value. For example,
            // DisplayValues 2 and 4 give 6 / 2 = 3.
            return ValuesHistory.Select( v => v.DisplayValue).Sum() / ValuesHistory.Count;
        }

        /// <summary>
        /// Population standard deviation of DisplayValue, dividing by Count rather than Count - 1.
        /// For example, 2, 4 and 6 have a mean of 4 and squared gaps of 4, 0 and 4, so sqrt(8 / 3)
        /// ≈ 1.633. Each call makes two passes over the history.
        /// </summary>
        private double CalculateStandardDeviation()
        {
            double avg = CalculateAverage();
            double result = 0;

            foreach( var val in ValuesHistory)
            {
                result += Math.Pow(avg - val.DisplayValue, 2);
            }

            result = Math.Sqrt(result/ ValuesHistory.Count);

            return result;
        }
    }

    /// <summary>
    /// Per-signal container holding one MeasurementItemTypeValue per measurement type, plus the
    /// graphics drawn for the signal.
    /// </summary>
    public class SignalMeasurement : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// The flag starts true through its backing field, so a new instance reports that its
        /// values need updating.
        /// </summary>
        public bool ValuesNeedUpdate { get { return _valuesNeedUpdate; } set { _valuesNeedUpdate = value; } }
        public string SignalId { get; set; }
        public Modes Mode { get; set; }

        private MeasurementGraphicItem[] _graphics;
        public MeasurementGraphicItem[] Graphics { get { return _graphics; } set { _graphics = value; } }

        /// <summary>
        /// Public field keyed by measurement type, holding at most one value object per type.
        /// </summary>
        public Dictionary<MeasurementItemType, MeasurementItemTypeValue> Values = new Dictionary<MeasurementItemType, MeasurementItemTypeValue>();
        private bool _valuesNeedUpdate = true;

        public SignalMeasurement()
        {
           
        }

    }
    

}
