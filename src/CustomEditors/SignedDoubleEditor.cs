/*
 * Edits a double in a Syncfusion DoubleTextBox with spin buttons, bound to the row's Value and
 * updated on every change. When the selected object is exactly a CtleParams, Attach sets the
 * range, step and decimals from its CTLE type before binding. Create must run first, since Attach
 * configures and binds the box that Create stored. A KeyUp handler snaps typed values to halves.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;
using System;
using System.Windows.Data;
using System.Windows.Input;

namespace DSOGen3.CustomEditors
{
	internal class SignedDoubleEditor : ITypeEditor
	{
		#region Private Fields

		private DoubleTextBox doubleTextBox;
		private object selectedObject;

		#endregion Private Fields

		#region Public Methods

		public void Attach(PropertyViewItem property, PropertyItem info)
		{
			selectedObject = info.SelectedObject;
			// This is an exact type check, so for a subclass of CtleParams the box keeps only the
			// settings made in Create.
			if (selectedObject.GetType() == typeof(CtleParams))
			{
				// Peaking steps by 1 within 1 to 8, and DualPole steps by 0.5 within 1 to 9. Any
				// other type allows any non-negative whole number.
				if ((selectedObject as CtleParams).Type == CtleType.Peaking)
				{
					doubleTextBox.ScrollInterval = 1;
					doubleTextBox.MaxValue = 8;
					doubleTextBox.MinValue = 1;
					doubleTextBox.NumberDecimalDigits = 2;
				}
				else if ((selectedObject as CtleParams).Type == CtleType.DualPole)
				{
					doubleTextBox.ScrollInterval = 0.5;
					doubleTextBox.MaxValue = 9;
					doubleTextBox.MinValue = 1;
					doubleTextBox.NumberDecimalDigits = 2;
				}
				else
				{
					doubleTextBox.ScrollInterval = 1;
					doubleTextBox.MaxValue = double.MaxValue;
					doubleTextBox.MinValue = 0;
					doubleTextBox.NumberDecimalDigits = 0;
				};
			}
			if (info.CanWrite)
			{
				//Binding with property that was retrieved
				var binding = new Binding("Value")
				{
					Mode = BindingMode.TwoWay,
					Source = info,
					ValidatesOnExceptions = true,
					ValidatesOnDataErrors = true,
					UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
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
					ValidatesOnDataErrors = true,
					UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
				};
				System.Windows.Data.BindingOperations.SetBinding(doubleTextBox, DoubleTextBox.ValueProperty, binding);
			}
		}

		public object Create(System.Reflection.PropertyInfo propertyInfo)
		{
			doubleTextBox = new DoubleTextBox()
			{
				IsScrollingOnCircle = false,
				MinValue = 0,
				ShowSpinButton = true,
				TextSelectionOnFocus = false
			};
			doubleTextBox.KeyUp += DoubleTextBox_KeyUp;
			return doubleTextBox;
		}

		private void DoubleTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			// Rounds to the nearest half by doubling the fractional part, adding 0.5 and
			// truncating. For 2.7 this gives 1.9, truncated to 1, so 2.5; for 2.8 it gives 2.1,
			// truncated to 2, so 3.
			double value = (sender as DoubleTextBox).Value.Value;
			// round to .5
			double fraction = (int)((value - (int)value) * 2 + 0.5);
			(sender as DoubleTextBox).Value = (int)value + ((fraction) / 2);
		}

		public void Detach(PropertyViewItem property)
		{
		}
		#endregion
	}
}
