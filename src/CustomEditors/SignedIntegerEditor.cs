/*
 * Edits a signed number in an MLTextBox that validates decimal input and accepts a minus sign,
 * binding its TextBoxContent to the property grid row's Value. Create builds and stores the box
 * and Attach binds it, so Attach must follow Create. Writable properties bind TwoWay, while
 * read-only ones leave Mode at the target property's default.
 */
using ML;
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DSOGen3.CustomEditors
{
    internal class SignedIntegerEditor : ITypeEditor
    {
        #region Private Fields

        private MLTextBox integerTextBox;
        private object selectedObject;

        #endregion Private Fields

        #region Public Methods

        public void Attach(PropertyViewItem property, PropertyItem info)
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

                // The bound content is text, so the binding converts it to and from the property's
                // type.
                System.Windows.Data.BindingOperations.SetBinding(integerTextBox, MLTextBox.TextBoxContentProperty, binding);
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

                System.Windows.Data.BindingOperations.SetBinding(integerTextBox, MLTextBox.TextBoxContentProperty, binding);
            }
        }

        public object Create(System.Reflection.PropertyInfo propertyInfo)
        {
            integerTextBox = new MLTextBox()
            {
                ValidationType = MLTextBox.Validation.Decimal,
                AllowNegative = true,
                IsPropertyGridEditor = true
            };
            return integerTextBox;
        }

        public void Detach(PropertyViewItem property)
        {
        }
        #endregion
    }
}
