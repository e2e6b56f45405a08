/*
 * Supplies a ComboBox editor for a CtleType property, listing the values that Enum.GetValues
 * returns. A constructor can take a SignalCodingEnum, and Create uses it to leave out
 * CtleType.Custom when the coding is PAM4. Attach then binds the box's SelectedItem to the row's
 * Value. Create must run before Attach, since Attach binds the comboBox field that Create sets.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.Windows.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DSOGen3.CustomEditors
{
    internal class CtleTypeEditor : ITypeEditor
    {
        #region Private Fields

        private ComboBox comboBox;
        private object selectedObject;
        /// <summary>
        /// Signal coding used to filter the choices. With the parameterless constructor it keeps
        /// the enum's default value.
        /// </summary>
        SignalCodingEnum _sc;

        #endregion Private Fields

        #region Public Constructors

        public CtleTypeEditor()
        {

        }
        public CtleTypeEditor(SignalCodingEnum sc)
        {
            _sc = sc;
        }

        #endregion

        #region Public Methods

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            selectedObject = info.SelectedObject;
            // Writable rows bind TwoWay. Read-only rows leave Mode unset, so the target property's
            // default mode applies.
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
                System.Windows.Data.BindingOperations.SetBinding(comboBox, ComboBox.SelectedItemProperty, binding);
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

                System.Windows.Data.BindingOperations.SetBinding(comboBox, ComboBox.SelectedItemProperty, binding);
            }
        }

        public object Create(System.Reflection.PropertyInfo propertyInfo)
        {
            comboBox = new ComboBox()
            {
                Margin = new Thickness(0),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0)
            };
            // Enum.GetValues returns the values sorted by their underlying numbers, and the list
            // keeps that order.
            CtleType[] ctleTypes = (CtleType[])Enum.GetValues(typeof(CtleType));
            List<CtleType> ctleTypeList = new List<CtleType> ();
            for(int i = 0; i < ctleTypes.Length; i++)
            {
                // Drops Custom only under PAM4. With any other coding every value, Custom
                // included, goes into the list.
                if (_sc != SignalCodingEnum.PAM4 || ctleTypes[i] != CtleType.Custom)
                    ctleTypeList.Add(ctleTypes[i]);
            }
            comboBox.ItemsSource = ctleTypeList;
            return comboBox;
        }

        public void Detach(PropertyViewItem property)
        {
        }
        #endregion
    }
}
