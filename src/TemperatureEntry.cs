/*
 * A bindable name and integer value pair that raises PropertyChanged whenever either property is
 * set.
 */
namespace DSOGen3
{
    using ML;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public class TemperatureEntry : System.ComponentModel.INotifyPropertyChanged
    {
        string _name;
        int _value;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each setter raises PropertyChanged even when the new value equals the old one.
        /// </summary>
        public string Name { get => _name; set { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name")); } }
        public int Value { get => _value; set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value")); } }
    }
}
