/*
 * Builds the channel summary table when the control loads, adding one row for each entry in the
 * device's ChannelsInfo. Each row is its own three-column grid holding the display index, whether
 * the channel is optical or electrical, and an O-to-E type label. These row grids are stacked into
 * grdChannelsInfo starting at row 1, leaving row 0 unfilled by this code.
 */
using Fenlato.DSO.DotNet.SystemFramework;
using ML;
using System.Windows;
using System.Windows.Controls;

namespace DSOGen3.UserControls
{
    /// <summary>
    /// Interaction logic for DeviceInfo.xaml
    /// </summary>
    public partial class DeviceInfo : UserControl
    {
        
        public DeviceInfo()
        {
            InitializeComponent();
            // Rows are built on Loaded rather than in the constructor, so the device and context
            // data are read when the control enters the visual tree.
            this.Loaded+=DeviceInfo_Loaded;

        }

        private void DeviceInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // The row counter starts at 1, so the first channel lands in row 1 and row 0 is left
            // free.
            int i = 1;
            foreach (var item in App.Context.DSODevice.DisplayConfig.ChannelsInfo)
            {
              var lblChannelNum= new Label()
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    FontSize=12,
                    FontWeight=FontWeights.Bold,
                    Content = item.DisplayIndex.ToString(),
                };
              // ActualIndex selects from the device configuration arrays, while DisplayIndex is
              // used only as the shown number.
              var lblChannelType = new Label()
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    FontSize = 12,
                    FontWeight = FontWeights.Bold,
                    Content = App.Context.DSODevice.ConfigurationData.IsOptical[item.ActualIndex] ? "Optical" : "Electrical",
                };
                // The label text is looked up by the channel's O-to-E type, so a type missing from
                // the dictionary throws KeyNotFoundException.
                var lblChannelOToEType = new Label()
                {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    FontSize = 12,
                    FontWeight = FontWeights.Bold,
                    Content = App.Context.Controls.OToEDisplayedLabelDictionary[App.Context.DSODevice.ConfigurationData.OToETypes[item.ActualIndex]],
                };
                var grid = new Grid() ;
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                grid.Children.Add(lblChannelNum);
                grid.Children.Add(lblChannelType);
                grid.Children.Add(lblChannelOToEType);

                Grid.SetColumn(lblChannelNum, 0);
                Grid.SetColumn(lblChannelType, 1);
                Grid.SetColumn(lblChannelOToEType, 2);

                this.grdChannelsInfo.Children.Add(grid);
                // With post-increment, the first channel goes to row 1 and the second to row 2.
                // WPF clamps a row index past the defined rows to the last row, so grdChannelsInfo
                // needs a row for every channel.
                Grid.SetRow(grid,i++);
                Grid.SetColumnSpan(grid, 3);
            }
        }
    }
}
