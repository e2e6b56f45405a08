namespace DSOGen3
{
using System.Reflection;
using Syncfusion.Windows.PropertyGrid;
using System.Windows.Data;

using System.ComponentModel;
    using ML;
using System.Windows;
    using Syncfusion.SfSkinManager;

/// <summary>
/// Each Create replaces the stored text box, and Attach binds the most recent one. Each editor
/// instance should therefore serve one control at a time.
/// </summary>
public class IntegerEditor : BaseTypeEditor
{
  #region Fields

  private MLTextBox integerTextBox;
  private object selectedObject;

  #endregion

  #region Methods Override

/// <summary>
/// Attach method for IntegerEditor
/// </summary>
/// <param name="property">the reference of the property of the control, </param>
/// <param name="info">property item</param>
  public override void Attach(PropertyViewItem property, PropertyItem info)
  {
    this.selectedObject = info.SelectedObject;
    if (info.CanWrite)
    {
      // Writable properties push edits back to info.Value. Validation failures are shown on the
      // box rather than thrown.
      Binding pathBinding = new Binding("Value") { Mode = BindingMode.TwoWay, Source = info, ValidatesOnExceptions = true, ValidatesOnDataErrors = true };
      BindingOperations.SetBinding(this.integerTextBox, MLTextBox.TextBoxContentProperty, pathBinding);
    }
    else
    {
      // Read-only properties keep the default binding mode, with the same validation flags.
      Binding pathBinding = new Binding("Value") { Source = info, ValidatesOnExceptions = true, ValidatesOnDataErrors = true };
      BindingOperations.SetBinding(this.integerTextBox, MLTextBox.TextBoxContentProperty, pathBinding);
    }
  }

  /// <summary>
  /// Create method for IntegerEditor
  /// </summary>
  /// <param name="PropertyInfo">Property reference</param>
  /// <returns>the control</returns>
  public override object Create(PropertyInfo PropertyInfo)
  {
    this.integerTextBox =  new MLTextBox() { ValidationType= MLTextBox.Validation.USE_VALIDATION_RANGE,
      IsPropertyGridEditor= true
       };

    return this.integerTextBox;
  }

  /// <summary>
  /// Create method for IntegerEditor
  /// </summary>
  /// <param name="PropertyDescriptor">Property reference</param>
  /// <returns>the control</returns>
  public override object Create(PropertyDescriptor PropertyDescriptor)
  {
    // The argument is ignored by the other overload, so passing a null PropertyInfo is enough.
    return this.Create(default(PropertyInfo));
  }

  /// <summary>
  /// Detach method for IntegerEditor
  /// </summary>
  /// <param name="property">the reference of the property of the control</param>
  public override void Detach(PropertyViewItem property)
  {
  }

  #endregion
}
}
