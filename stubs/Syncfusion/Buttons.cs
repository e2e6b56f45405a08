// Stand-in for Syncfusion's drop-down and split buttons and their menu items.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// Only Normal exists in this stub, and the SizeMode property below does not change the layout
    /// at all; Syncfusion's SizeMode also has Small and Large, which change how the button is
    /// drawn.
    /// </summary>
    public enum SizeMode
    {
        Normal
    }

    // The face shows SmallIcon and Label; the arrow opens a popup with the drop-down content.
    [ContentProperty("DropDownContent")]
    public class DropDownButtonAdv : Button
    {
        public static readonly DependencyProperty SmallIconProperty =
            DependencyProperty.Register("SmallIcon", typeof(ImageSource), typeof(DropDownButtonAdv), new PropertyMetadata(null));

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(DropDownButtonAdv), new PropertyMetadata(null));

        public static readonly DependencyProperty SizeModeProperty =
            DependencyProperty.Register("SizeMode", typeof(SizeMode), typeof(DropDownButtonAdv), new PropertyMetadata(SizeMode.Normal));

        private readonly Popup popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };

        public DropDownButtonAdv()
        {
            Image icon = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
            icon.SetBinding(Image.SourceProperty, new Binding("SmallIcon") { Source = this });
            TextBlock label = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            label.SetBinding(TextBlock.TextProperty, new Binding("Label") { Source = this });
            ToggleButton arrow = new ToggleButton { Content = "\u25BE", Margin = new Thickness(4, 0, 0, 0) };
            arrow.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsOpen") { Source = popup, Mode = BindingMode.OneWay });
            // Only the arrow opens the popup in this stub, and a click on the icon or label raises
            // the Button's own Click instead; Syncfusion's DropDownButtonAdv opens its drop-down
            // on a click anywhere on the button.
            arrow.Click += (s, e) => e.Handled = true;
            arrow.Checked += (s, e) =>
            {
                CancelEventArgs opening = new CancelEventArgs();
                DropDownOpening?.Invoke(this, opening);
                if (opening.Cancel)
                {
                    arrow.SetCurrentValue(ToggleButton.IsCheckedProperty, false);
                }
                else
                {
                    popup.IsOpen = true;
                }
            };
            popup.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((s, e) => popup.IsOpen = false));
            popup.PlacementTarget = this;
            StackPanel face = new StackPanel { Orientation = Orientation.Horizontal };
            face.Children.Add(icon);
            face.Children.Add(label);
            face.Children.Add(arrow);
            face.Children.Add(popup);
            Content = face;
        }

        public event CancelEventHandler DropDownOpening;

        public ImageSource SmallIcon
        {
            get { return (ImageSource)GetValue(SmallIconProperty); }
            set { SetValue(SmallIconProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public SizeMode SizeMode
        {
            get { return (SizeMode)GetValue(SizeModeProperty); }
            set { SetValue(SizeModeProperty, value); }
        }

        public UIElement DropDownContent
        {
            get { return popup.Child; }
            set { popup.Child = value; }
        }
    }

    public class SplitButtonAdv : DropDownButtonAdv
    {
    }

    public class DropDownMenuGroup : ItemsControl
    {
    }

    public class DropDownMenuItem : MenuItem
    {
    }
}
