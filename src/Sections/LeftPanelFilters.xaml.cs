/*
 * Panel of filter images that the user drags onto other views. Its enabled state follows
 * App.Context.Controls.IsFilterPanelEnabled. On each connect, the IRC grid's visibility is bound
 * to the device's SIRC display setting. On load, a "disabled" element's visibility is tied to
 * whether the apply-device-changes button is visible.
 */
using System;
using System.Windows;
using ML;
using System.Windows.Controls;
using System.Windows.Input;
using Fenlato.DSO.DotNet.SystemFramework;
using System.Net.Sockets;
using DSOGen3.Converters;
using System.Windows.Data;

namespace DSOGen3.Sections
{
    public partial class LeftPanelFilters : UserControl, IMLVisual
    {
        private MainController mainController;
        private DeviceFeaturesConverter deviceFeaturesConverter = new DeviceFeaturesConverter() { CheckType = typeof(Visibility) };

        public LeftPanelFilters()
        {
            this.InitializeComponent();
            this.DataContext = this;
            
            this.SetBinding(UserControl.IsEnabledProperty, new System.Windows.Data.Binding("IsFilterPanelEnabled") { Source = App.Context.Controls });
            App.Context.OnConnectionStatusChanged += Context_OnConnectionStatusChanged;
        }

        private void Context_OnConnectionStatusChanged(bool connected)
        {
            // Disconnecting leaves the last binding in place; each reconnect replaces it with one
            // on the current DSODevice.
            if (connected)
            {
                grdIRC.SetBinding(UserControl.VisibilityProperty, new System.Windows.Data.Binding("SIRC") { Source = App.Context.DSODevice.DisplayConfig, Converter = deviceFeaturesConverter });
            }
        }
        void Filter_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a single pressed click starts a drag, so double clicks do not.
            if (e.ClickCount <= 1 && e.ButtonState == MouseButtonState.Pressed)
            {
                Image filter = (sender as Image);
                if (filter != null)
                {
                    // Each filter image's Tag must hold the name of a Filter member, which
                    // Enum.Parse turns into the dragged value.
                    MLDragObject dragObject = new MLDragObject(MlDraggedDataType.Filter, Enum.Parse(typeof(Filter), filter.Tag.ToString())); 
                    // Drop targets must ask for the same "MLDragObject" format string to read the
                    // payload.
                    DataObject dataObject = new DataObject("MLDragObject", dragObject);
                    DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Copy);
                }
            }
        }

        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
        }

        public void ChangeVisual(DependencyObject obj, string resourcePath)
        {

        }
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            mainController = MainController.GetManager();
            // If the binding cannot resolve, FallbackValue keeps the element visible.
            disabled.SetBinding(UserControl.VisibilityProperty, new System.Windows.Data.Binding("IsVisible") { Source = mainController.DevicePropertiesPanelObj.ConfigSettings.btnApplyDeviceChanges, Converter = App.Context.VisibilityToHiddenConverter, FallbackValue = Visibility.Visible });
        }
    }
}
