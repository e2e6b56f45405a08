/*
 * Builds a channel picker that splits an even channel count into two halves, one in a left grid
 * and one in a right grid, numbered from 1 upward from left to right. Setting AvailableChannels
 * rebuilds the UCChannel buttons and the grid rows and columns, and records each button in
 * AddedChannels. The selection methods look buttons up in that list by ChannelNumber, so they act
 * only on the buttons of the latest rebuild. The constructor sets a count of 4, and the theme
 * method swaps the channel image between dark and light variants.
 */
using ML;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DSOGen3.Sections
{
    public partial class ChannelSelection : UserControl, IMLVisual
    {
        /// <summary>
        /// The setter rebuilds every time, even when the value is unchanged. It must run after
        /// InitializeComponent because it touches the named grids and image.
        /// </summary>
        public int AvailableChannels
        {
            get => _availableChannels;
            set
            {
                _availableChannels = value;
                // An even count keeps the image in one column beside the two grids. An odd count
                // clears the buttons and widens the image over three right-aligned columns.
                if ((value % 2) == 0)
                {
                    // For example, 4 channels give halfValue 2: channels 1 and 2 stack in the left
                    // grid's two rows, and 3 and 4 stack in the right grid's.
                    var halfValue = (value / 2);

                    // A new count replaces the buttons and layout of the previous one.
                    LeftChannelsGrid.Children.Clear();
                    RightChannelsGrid.Children.Clear();
                    LeftChannelsGrid.RowDefinitions.Clear();
                    LeftChannelsGrid.ColumnDefinitions.Clear();
                    RightChannelsGrid.RowDefinitions.Clear();
                    RightChannelsGrid.ColumnDefinitions.Clear();
                    AddedChannels.Clear();

                    ImgChannel.SetValue(Grid.ColumnSpanProperty, 1);
                    ImgChannel.HorizontalAlignment = HorizontalAlignment.Stretch;

                    int leftCount = 0;
                    for (int i = 0; i <= (halfValue - 1); i++)
                    {
                        UCChannel btn = new()
                        {
                            ChannelNumber = i + 1
                        };
                        // Inside this branch only halves of 2 and 4 get a layout. A half of 1
                        // falls to the else branch, which adds one column per button.
                        if (halfValue > 1)
                        {
                            btn.lblChannel.LabelFontSize = 9;
                            if (halfValue == 2)
                            {
                                btn.Margin = new Thickness(0, 1, 0, 1);

                                // The count check adds rows only until there are two, so halfValue
                                // 2 gets one row per button.
                                if (LeftChannelsGrid.RowDefinitions.Count < 2)
                                    LeftChannelsGrid.RowDefinitions.Add(new RowDefinition());

                                LeftChannelsGrid.Children.Add(btn);
                                AddedChannels.Add(btn);
                                Grid.SetRow(btn, i);
                            }
                            else if (halfValue == 4)
                            {
                                btn.Margin = new Thickness(1);

                                if (LeftChannelsGrid.RowDefinitions.Count < 2)
                                    LeftChannelsGrid.RowDefinitions.Add(new RowDefinition());

                                if (LeftChannelsGrid.ColumnDefinitions.Count < 2)
                                    LeftChannelsGrid.ColumnDefinitions.Add(new ColumnDefinition());

                                LeftChannelsGrid.Children.Add(btn);
                                AddedChannels.Add(btn);
                                var secondRow = false;
                                // The grid was cleared above, so Children.Count equals the buttons
                                // placed so far. The first two go to row 0 and the third and
                                // fourth to row 1 at column i - 2, giving a 2 by 2 block.
                                if (LeftChannelsGrid.Children.Count <= 2)
                                    Grid.SetRow(btn, 0);
                                else
                                {
                                    Grid.SetRow(btn, 1);
                                    secondRow = true;
                                }

                                Grid.SetColumn(btn, secondRow ? i - 2 : i);
                            }
                        }
                        else
                        {
                            LeftChannelsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                            LeftChannelsGrid.Children.Add(btn);
                            AddedChannels.Add(btn);
                            Grid.SetColumn(btn, i);
                        }

                        leftCount++;
                    }
                    for (int i = 0; i <= (halfValue - 1); i++)
                    {
                        // Right-hand numbers continue after the left ones: with 8 channels
                        // leftCount is 4, so the right grid holds channels 5 to 8.
                        UCChannel btn = new()
                        {
                            ChannelNumber = leftCount + i + 1
                        };
                        if (halfValue > 1)
                        {
                            btn.lblChannel.LabelFontSize = 9;
                            if (halfValue == 2)
                            {
                                btn.Margin = new Thickness(0, 1, 0, 1);

                                if (RightChannelsGrid.RowDefinitions.Count < 2)
                                    RightChannelsGrid.RowDefinitions.Add(new RowDefinition());

                                RightChannelsGrid.Children.Add(btn);
                                AddedChannels.Add(btn);
                                Grid.SetRow(btn, i);
                            }
                            else if (halfValue == 4)
                            {
                                btn.Margin = new Thickness(1);

                                if (RightChannelsGrid.RowDefinitions.Count < 2)
                                    RightChannelsGrid.RowDefinitions.Add(new RowDefinition());

                                if (RightChannelsGrid.ColumnDefinitions.Count < 2)
                                    RightChannelsGrid.ColumnDefinitions.Add(new ColumnDefinition());

                                RightChannelsGrid.Children.Add(btn);
                                AddedChannels.Add(btn);
                                var secondRow = false;
                                // Uses the same 2 by 2 placement as the left grid, counted on the
                                // right grid's own children.
                                if (RightChannelsGrid.Children.Count <= 2)
                                    Grid.SetRow(btn, 0);
                                else
                                {
                                    Grid.SetRow(btn, 1);
                                    secondRow = true;
                                }

                                Grid.SetColumn(btn, secondRow ? i - 2 : i);
                            }
                        }
                        else
                        {
                            RightChannelsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                            RightChannelsGrid.Children.Add(btn);
                            AddedChannels.Add(btn);
                            Grid.SetColumn(btn, i);
                        }
                    }

                    // Forces measure and arrange now, then requests a redraw, so the new buttons
                    // show without waiting for the next layout pass.
                    this.UpdateLayout();
                    this.InvalidateVisual();
                }
                else
                {
                    LeftChannelsGrid.Children.Clear();
                    RightChannelsGrid.Children.Clear();
                    AddedChannels.Clear();

                    ImgChannel.SetValue(Grid.ColumnSpanProperty, 3);
                    ImgChannel.HorizontalAlignment = HorizontalAlignment.Right;
                }
            }
        }

        /// <summary>
        /// Holds every button of the latest rebuild, left grid first, then right, and is what the
        /// selection methods search. Adding to or clearing this list in place raises no
        /// property-change notification; only assigning a new list does.
        /// </summary>
        public List<UCChannel> AddedChannels
        {
            get { return (List<UCChannel>)GetValue(AddedChannelsProperty); }
            set { SetValue(AddedChannelsProperty, value); }
        }
        // Using a DependencyProperty as the backing store for AddedChannels.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AddedChannelsProperty =
            DependencyProperty.Register("AddedChannels", typeof(List<UCChannel>), typeof(ChannelSelection), new PropertyMetadata(defaultValue: new List<UCChannel>()));

        /// <summary>
        /// Starts at 1, but the constructor sets 4 before construction ends.
        /// </summary>
        private int _availableChannels = 1;

        public ChannelSelection()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against the control itself.
            this.DataContext = this;
            // Each control gets its own list; the property's default is one list shared by all.
            AddedChannels = new List<UCChannel>();

            AvailableChannels = 4;
        }

        //Manages the state of all buttoned
        public void UpdateChannelSelection(bool[] channelsIndex)
        {
            // Entry i drives channel i + 1. Entries with no matching channel are skipped, and
            // channels past the array's end keep their state. For example, {true, false} on four
            // channels selects 1, deselects 2 and leaves 3 and 4 untouched.
            for (var i = 0; i < channelsIndex.Length; i++)
            {
                UCChannel? channel = AddedChannels.Where(c => c.ChannelNumber == i + 1).FirstOrDefault();
                if(channel != null)
                    channel.IsSelected = channelsIndex[i];
            }
        }

        /// <summary>
        /// The argument is matched against ChannelNumber, which starts at 1, and a number with no
        /// button does nothing.
        /// </summary>
        public void SelectChannel(int channelIndex)
        {
            UCChannel? channel = AddedChannels.Where(c => c.ChannelNumber == channelIndex).FirstOrDefault();
            if (channel != null)
                channel.IsSelected = true;
        }

        /// <summary>
        /// Uses the same lookup as SelectChannel, but clears the selection instead.
        /// </summary>
        public void DeSelectChannel(int channelIndex)
        {
            UCChannel? channel = AddedChannels.Where(c => c.ChannelNumber == channelIndex).FirstOrDefault();
            if (channel != null)
                channel.IsSelected = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void ChangeVisual(MLThemes.Themes visualStyle)
        {
            // Any theme other than Dark gets the light image.
            if (visualStyle == MLThemes.Themes.Dark)
            {
                ImgChannel.Source = new BitmapImage(new Uri("/Images/Dark/Channel.png", UriKind.Relative));
            }
            else
            {
                ImgChannel.Source = new BitmapImage(new Uri("/Images/Light/Channel.png", UriKind.Relative));
            }
        }

        public void ChangeVisual(DependencyObject obj, string resourcePath)
        {
        }
    }
}
