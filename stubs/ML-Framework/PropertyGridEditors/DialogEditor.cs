// Stand-in for the framework's file path editor of the property grid: a text box and a browse button.
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using Syncfusion.Windows.PropertyGrid;

namespace ML.PropertyGridEditors
{
    public class DialogEditor : ITypeEditor
    {
        private readonly string filter;
        private MLTextBox textBox;

        public DialogEditor(string filter)
        {
            this.filter = filter;
        }

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            BindingOperations.SetBinding(textBox, MLTextBox.TextBoxContentProperty,
                new Binding("Value") { Source = info, Mode = info.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay });
        }

        public object Create(PropertyInfo propertyInfo)
        {
            textBox = new MLTextBox();
            var browse = new MLButton { Content = "..." };
            browse.OnClick += (s, e) =>
            {
                var dialog = new OpenFileDialog { Filter = filter };
                if (dialog.ShowDialog() == true)
                    textBox.SetCurrentValue(MLTextBox.TextBoxContentProperty, dialog.FileName);
            };
            DockPanel.SetDock(browse, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(browse);
            panel.Children.Add(textBox);
            return panel;
        }

        public void Detach(PropertyViewItem property)
        {
            BindingOperations.ClearAllBindings(textBox);
        }
    }
}
