// Stand-in for the framework's taps editor of the property grid: shows the taps as a read-only list.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Syncfusion.Windows.PropertyGrid;

namespace ML.PropertyGridEditors
{
    public class TapsTextboxEditor : ITypeEditor
    {
        private MLTextBox textBox;

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            var taps = info.Value as IEnumerable;
            ShowTaps(taps);
            if (taps is INotifyCollectionChanged changes)
                changes.CollectionChanged += (s, e) => ShowTaps(taps);
        }

        public object Create(PropertyInfo propertyInfo)
        {
            return textBox = new MLTextBox { IsReadOnly = true };
        }

        public void Detach(PropertyViewItem property)
        {
        }

        private void ShowTaps(IEnumerable taps)
        {
            textBox.TextBoxContent = taps == null ? "" : string.Join(", ", taps.Cast<object>());
        }
    }
}
