/*
 * A selectable channel tile: its XAML binds to its own properties, and selection is shown by
 * filling the tile's background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DSOGen3.Sections
{
    /// <summary>
    /// Interaction logic for UCChannel.xaml
    /// </summary>
    public partial class UCChannel : UserControl
    {
        private bool _isSelected;
        public int ChannelNumber
        {
            get { return (int)GetValue(ChannelNumberProperty); }
            set { SetValue(ChannelNumberProperty, value); }
        }
        /// <summary>
        /// Registered with a default of 1, so a tile shows channel 1 until a number is set.
        /// </summary>
        public static readonly DependencyProperty ChannelNumberProperty = DependencyProperty.Register(
      "ChannelNumber",
      typeof(int),
      typeof(UCChannel),
      new PropertyMetadata { DefaultValue = 1 });

        /// <summary>
        /// Held in a plain field rather than a dependency property, so bindings get no change
        /// notice; the setter's only other effect is swapping the background.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                if (value)
                {
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2b5eac"));
                }
                else
                {
                    Background = null;
                }
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public UCChannel()
        {
            InitializeComponent();
            // Using itself as the data context lets the XAML bind straight to ChannelNumber.
            this.DataContext = this;
        }
    }
}
