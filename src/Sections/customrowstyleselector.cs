using DSOGen3.Factory;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Selects the row style of the trace grid
    /// </summary>
    public class CustomRowStyleSelector : StyleSelector
    {
        #region Constructor
        public CustomRowStyleSelector()
        {
        }
        #endregion
        #region Events/Delegates


        /// <summary>
        /// Style the row of the trace for grid
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Every row gets the same application resource, whatever the item or container. The
            // result is null if "rowStyle1" is missing or is not a Style.
            return Application.Current.Resources["rowStyle1"] as Style;
        }
        
        #endregion

    }
}
