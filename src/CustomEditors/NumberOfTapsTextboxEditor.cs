/*
 * Edits a tap count in a decimal-only MLTextBox bound to the property grid row's Value, and
 * notifies the filters template tree view on key presses. Create builds and stores the box, so it
 * must run first. Attach then binds the box, hooks its KeyDown and subscribes the tree view's
 * NumberOfTapsUpdated handler to this editor's event.
 */
using ML;
using Syncfusion.Windows.PropertyGrid;
using System;
using System.Windows.Data;
using System.Windows.Input;

namespace DSOGen3.CustomEditors
{
    internal class NumberOfTapsTextboxEditor : BaseTypeEditor
    {
        #region Private Fields

        private MLTextBox tbNumberOfTaps;

        #endregion Private Fields

        #region Public Events

        public delegate void NumberOfTapsUpdatedEventHandler();
        public event NumberOfTapsUpdatedEventHandler NumberOfTapsUpdated;

        #endregion Public Events

        #region Private Methods

        private void TbNumberOfTaps_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Raised on every key press in the box, with no check of the key or the text.
            NumberOfTapsUpdated?.Invoke();
        }

        #endregion Private Methods

        #region Public Methods

        public override void Attach(PropertyViewItem property, PropertyItem info)
        {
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

                System.Windows.Data.BindingOperations.SetBinding(tbNumberOfTaps, MLTextBox.TextBoxContentProperty, binding);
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

                System.Windows.Data.BindingOperations.SetBinding(tbNumberOfTaps, MLTextBox.TextBoxContentProperty, binding);
            }

            // Each Attach adds both subscriptions again and Detach removes none. Attaching the
            // same editor twice therefore makes one key press call the tree view handler twice.
            tbNumberOfTaps.KeyDown += TbNumberOfTaps_KeyDown;
            NumberOfTapsUpdated += MainController.GetManager().FiltersTemplateTreeView.NumberOfTapsUpdated;
        }

        public override object Create(System.Reflection.PropertyInfo PropertyInfo)
        {

            return tbNumberOfTaps = new MLTextBox()
            {
                ValidationType = MLTextBox.Validation.Decimal,
                IsPropertyGridEditor = true
            };
        }

        public override object Create(System.ComponentModel.PropertyDescriptor PropertyDescriptor)
        {
            throw new NotSupportedException();
        }

        public override void Detach(PropertyViewItem property)
        {
        }

        /// <summary>
        /// Returns true only for Up and Down, so only those arrows are offered to the grid. Every
        /// other key stays with the text box.
        /// </summary>
        public override bool ShouldPropertyGridTryToHandleKeyDown(Key key)
        {
            return key == Key.Up || key == Key.Down;
        }

        #endregion
    }
}
