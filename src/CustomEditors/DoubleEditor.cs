/*
 * Provides a Syncfusion DoubleTextBox editor whose Value is bound to the property grid row's
 * Value, TwoWay when the property is writable. Create builds and stores the box, and Attach binds
 * that stored box, so Attach must follow Create.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;
using System;
using System.Windows.Data;

namespace DSOGen3.CustomEditors
{
	public class DoubleEditor : BaseTypeEditor
	{
		#region Private Fields

		private DoubleTextBox doubleTextBox;
		private object selectedObject;

		#endregion Private Fields

		#region Public Methods

		public override void Attach(PropertyViewItem property, PropertyItem info)
		{
			selectedObject = info.SelectedObject;
			if (info.CanWrite)
			{
				//Binding with property that was retrieved
				var binding = new Binding("Value")
				{
					Mode = BindingMode.TwoWay,
					Source = info,
					ValidatesOnExceptions = true,
					ValidatesOnDataErrors = true
				};
				System.Windows.Data.BindingOperations.SetBinding(doubleTextBox, DoubleTextBox.ValueProperty, binding);
			}
			else
			{
				//Binding with property that was retrieved
				var binding = new Binding("Value")
				{
					Source = info,
					ValidatesOnExceptions = true,
					ValidatesOnDataErrors = true
				};
				System.Windows.Data.BindingOperations.SetBinding(doubleTextBox, DoubleTextBox.ValueProperty, binding);
			}
		}

		public override object Create(System.Reflection.PropertyInfo PropertyInfo)
		{
			// UseNullOption lets the box hold no value, with NullValue set to 0. Spinning does not
			// wrap around, and focusing the box does not select its text.
			return doubleTextBox = new DoubleTextBox()
			{
				IsScrollingOnCircle = false,
				TextSelectionOnFocus = false,
				UseNullOption = true,
				NullValue = 0
			};
		}

		/// <summary>
		/// Only the PropertyInfo overload is supported. Creating the editor from a
		/// PropertyDescriptor always throws.
		/// </summary>
		public override object Create(System.ComponentModel.PropertyDescriptor PropertyDescriptor)
		{
			throw new NotSupportedException();
		}

		public override void Detach(PropertyViewItem property)
		{
		}
		#endregion
	}
}
