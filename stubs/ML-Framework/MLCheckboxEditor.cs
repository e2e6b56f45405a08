// Stand-in for the framework's check box editor of the property grid.
using System;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Syncfusion.Windows.PropertyGrid;

namespace ML
{
    public class MLCheckboxEditor : ITypeEditor
    {
        private MLCheckBox checkBox;

        public event Action<PropertyViewItem, bool> CheckBoxChecked;

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            BindingOperations.SetBinding(checkBox, ToggleButton.IsCheckedProperty,
                new Binding("Value") { Source = info, Mode = info.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay });
            checkBox.OnCheckChanged += isChecked => CheckBoxChecked?.Invoke(property, isChecked);
        }

        public object Create(PropertyInfo propertyInfo)
        {
            return checkBox = new MLCheckBox();
        }

        public void Detach(PropertyViewItem property)
        {
            BindingOperations.ClearAllBindings(checkBox);
        }
    }
}
