/*
 * Shows one CollectionButton for a collection property, binding its TapsCollectionProperty to the
 * row's Value and handing it the row's PropertyGrid. The button is made once per editor, so every
 * Create returns that same instance.
 */
using DSOGen3.UserControls;
using Syncfusion.Windows.PropertyGrid;
using System.Windows.Data;

namespace DSOGen3.CustomEditors
{
	public class MLCollectionEditor : ITypeEditor
	{
		public CollectionButton CollectionButtonControl = new CollectionButton();

		public PropertyGrid propertyGrid;

		public void Attach(PropertyViewItem property, PropertyItem info)
		{
			Binding binding = new Binding("Value")
			{
				Source = info,
				ValidatesOnExceptions = true,
				ValidatesOnDataErrors = true
			};

			System.Windows.Data.BindingOperations.SetBinding(CollectionButtonControl, CollectionButton.TapsCollectionProperty, binding);
			
			CollectionButtonControl.propertyGrid = info.PropertyGrid;
		}

		public object Create(System.Reflection.PropertyInfo propertyInfo)
		{
			return CollectionButtonControl;
		}

		public void Detach(PropertyViewItem property)
		{
		}
	}
}
