/*
 * Builds a ColorPickerPalette editor for a property grid row and binds its ColorProperty to the
 * row's Value through SolidColorBrushToColorConverter. Create makes the palette and keeps it in a
 * field. Attach reads that field to build the binding and to enable or lock the control, so Attach
 * must come after Create. Each Create replaces the stored palette, so Attach binds the latest one.
 */
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using System.Windows.Controls;
using System.Windows.Data;

namespace DSOGen3.CustomEditors
{
    internal class ColorPickerPaletteEditor : ITypeEditor
    {
        private ColorPickerPalette colorPickerPalette;

        /// <summary>
        /// Read-only rows get a OneWay binding. Unless the control is an ItemsSourceControl, a
        /// read-only row's control is also taken out of tab order and hit testing and is disabled.
        /// Writable rows get their control explicitly re-enabled.
        /// </summary>
        private Binding CreatePropertyInfoBinding(PropertyItem info, Control control)
        {
            var binding = new Binding("Value")
            {
                Mode = info.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay
            };

            if (control != null)
            {
                if (!info.CanWrite && !(control is ItemsSourceControl))
                {
                    control.IsTabStop = false;
                    control.IsHitTestVisible = false;
                    control.IsEnabled = false;
                }
                else
                {
                    control.IsEnabled = true;
                }
            }

            //Binding with property that was retrieved
            binding.Source = info;
            binding.ValidatesOnDataErrors = true;
            binding.ValidatesOnDataErrors = true;
            binding.Converter = new Converters.SolidColorBrushToColorConverter();
            // Follows the grid's update mode: LostFocus pushes edits when focus leaves, and
            // Immediate pushes them on every change. Any other mode, or no grid, keeps the
            // binding's default trigger.
            if (info.PropertyGrid != null)
            {
                if (info.PropertyGrid.UpdateSourceMode == UpdateSourceMode.LostFocus)
                {
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
                }
                else if (info.PropertyGrid.UpdateSourceMode == UpdateSourceMode.Immediate)
                {
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                }
            }
            return binding;
        }

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            Binding binding = CreatePropertyInfoBinding(info, colorPickerPalette);
            // If Create has not run, the field is null and the binding built above is never
            // applied.
            if(colorPickerPalette != null)
                System.Windows.Data.BindingOperations.SetBinding(colorPickerPalette,
                    ColorPickerPalette.ColorProperty, binding);
        }

        public object Create(System.Reflection.PropertyInfo PropertyInfo)
        {
            colorPickerPalette = new ColorPickerPalette();
            return colorPickerPalette;            
        }

        public void Detach(PropertyViewItem property)
        {
        }
    }
}
