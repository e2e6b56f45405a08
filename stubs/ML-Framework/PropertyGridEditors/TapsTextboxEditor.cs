// Stand-in for the framework's taps editor of the property grid: shows the taps as a comma-separated list and takes the list typed into it.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Syncfusion.Windows.PropertyGrid;

namespace ML.PropertyGridEditors
{
    public class TapsTextboxEditor : ITypeEditor
    {
        private MLTextBox textBox;

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            MLTextBox box = textBox;
            var taps = (ObservableCollection<double>)info.Value;
            ShowTaps(box, taps);
            taps.CollectionChanged += (s, e) => ShowTaps(box, taps);
            box.LostFocus += (s, e) => TakeTaps(box, taps);
        }

        public object Create(PropertyInfo propertyInfo)
        {
            return textBox = new MLTextBox();
        }

        public void Detach(PropertyViewItem property)
        {
        }

        private static void ShowTaps(MLTextBox box, ObservableCollection<double> taps)
        {
            box.TextBoxContent = string.Join(", ", taps);
        }

        // The typed numbers replace the taps; text that is not a list of numbers gives way to the taps again.
        private static void TakeTaps(MLTextBox box, ObservableCollection<double> taps)
        {
            List<double> typed = new List<double>();
            foreach (string part in box.TextBoxContent.Split(','))
            {
                if (!double.TryParse(part, out double tap))
                {
                    ShowTaps(box, taps);
                    return;
                }
                typed.Add(tap);
            }
            taps.Clear();
            typed.ForEach(taps.Add);
        }
    }
}
