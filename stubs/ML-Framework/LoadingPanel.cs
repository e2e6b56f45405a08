// Stand-in for the framework's loading overlay: covers a grid with an image and a text.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ML
{
    public static class LoadingPanel
    {
        private static readonly Dictionary<Grid, Grid> covers = new Dictionary<Grid, Grid>();

        public static string LoadingText { get; set; }

        public static BitmapImage LoadingGif { get; } = new BitmapImage();

        public static void ShowLoadingPanel(Grid grid, LoadingPanelProperties properties)
        {
            HideLoadingPanel(grid);
            var content = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            content.Children.Add(new Image { Source = LoadingGif.UriSource == null ? null : LoadingGif, Width = properties.BitmapWidth, Height = properties.BitmapHeight });
            content.Children.Add(new TextBlock { Text = LoadingText, Foreground = properties.TextBrush, FontSize = properties.TextSize, HorizontalAlignment = HorizontalAlignment.Center });
            var cover = new Grid { Background = Brushes.Transparent };
            cover.Children.Add(new Border { Background = properties.BackgroundBrush, Opacity = properties.BackgroundOpacity });
            cover.Children.Add(content);
            Grid.SetRowSpan(cover, System.Math.Max(1, grid.RowDefinitions.Count));
            Grid.SetColumnSpan(cover, System.Math.Max(1, grid.ColumnDefinitions.Count));
            Panel.SetZIndex(cover, int.MaxValue);
            grid.Children.Add(cover);
            covers[grid] = cover;
        }

        public static void HideLoadingPanel(Grid grid)
        {
            if (covers.TryGetValue(grid, out Grid cover))
            {
                grid.Children.Remove(cover);
                covers.Remove(grid);
            }
        }
    }

    public class LoadingPanelProperties
    {
        public double BitmapWidth { get; set; }

        public double BitmapHeight { get; set; }

        public Brush BackgroundBrush { get; set; }

        public double BackgroundOpacity { get; set; }

        public Brush TextBrush { get; set; }

        public double TextSize { get; set; }
    }
}
